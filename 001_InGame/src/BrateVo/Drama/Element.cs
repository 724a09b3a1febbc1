namespace BrateVo.Drama
{
    /// <summary>
    /// A thing on the drama's stage: the speaking actor or the text box, with its state (an actor's face).
    /// </summary>
    public class Element
    {
        public ElementKind Kind { get; }
        public string Name { get; }
        public string Text { get; }
        public string State { get; }

        public Element(ElementKind kind, string name, string text, string state)
        {
            Kind = kind;
            Name = name;
            Text = text;
            State = state;
        }
    }

    public enum ElementKind
    {
        Actor,
        Text,
    }
}
