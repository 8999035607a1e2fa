/*
 * A step for text-only hints: every method is empty and StepExecuted is never raised, so the hint
 * is never completed through it.
 */
using System;
using Luminar.DAM.Core.Interfaces.Tutorial;

namespace Luminar5.EducationCenter.ViewModels
{
    public class OnlyTextStep : IElementStep
    {
        public event Action StepExecuted;

        public void HookElement()
        {

        }

        public void UnHookElement()
        {

        }

        public void NavigateTo()
        {
        }
    }
}
