namespace Luminar5.UI.ViewModels.Onboarding
{
    /// <summary>
    /// One page of the first-run tour: its name (sent with the analytics), its texts, its place in
    /// the tour, the name of the element it points at and its animation file.
    /// </summary>
    public class OnboardingPage
    {
        public string Name { get; }

        public string Title { get; }

        public string Description { get; }

        public int Index { get; }

        public string NameUIElement { get; }

        public string AnimationFile { get; }

        public bool IsLast { get; }

        public OnboardingPage(string name, string title, string description, int index, string nameUIElement, string animationFile, bool isLast = false)
        {
            Name = name;
            Title = title;
            Description = description;
            Index = index;
            NameUIElement = nameUIElement;
            AnimationFile = animationFile;
            IsLast = isLast;
        }
    }
}
