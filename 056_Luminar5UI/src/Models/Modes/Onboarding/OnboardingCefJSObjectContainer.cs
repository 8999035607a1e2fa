/*
 * Creates one OnboardingCefJsObject per container and returns that same instance from every
 * GetCefJsObject call.
 */
namespace Luminar5.UI.Models.Modes.Onboarding
{
    internal class OnboardingCefJsObjectContainer : Common.Web.DataModels.BaseCefJsObjectContainer
    {
        private readonly OnboardingCefJsObject _cefJsObject;

        public OnboardingCefJsObjectContainer()
        {
            _cefJsObject = new OnboardingCefJsObject();
        }

        public override object GetCefJsObject()
        {
            return _cefJsObject;
        }
    }
}
