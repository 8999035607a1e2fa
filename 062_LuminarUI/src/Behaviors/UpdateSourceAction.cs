/*
 * Trigger action that pushes the target TextBox's current Text into its binding source; it does
 * nothing when Text is unbound.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows.Controls;

namespace Luminar.UI.Behaviors
{
	public class UpdateSourceAction : TargetedTriggerAction<TextBox>
	{
		protected override void Invoke(object parameter)
		{
			Target.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
		}
	}
}
