using System;

namespace BrateVo.Drama
{
    /// <summary>
    /// A thing on the drama's stage: the speaking actor or the text box. Its state (an actor's face) can change
    /// while it is shown.
    /// </summary>
    public class Element
    {
        public ElementKind Kind { get; }
        public string Name { get; }
        public string Text { get; }
        public string State { get; private set; }

        public event Action<Element> StateChanged;

        public Element(ElementKind kind, string name, string text, string state)
        {
            Kind = kind;
            Name = name;
            Text = text;
            State = state;
        }

        public void SetState(string state)
        {
            if (State == state)
            {
                return;
            }
            State = state;
            StateChanged?.Invoke(this);
        }
    }

    public enum ElementKind
    {
        Actor,
        Text,
    }
}
