namespace TaskNavigation.Navigation
{
    /// <summary>
    /// Where the navigation goes next: the route name, and the group model the next navigator
    /// starts with (null lets the route build its own).
    /// </summary>
    public class TransitionKey
    {
        public string Name { get; }

        public object GroupModel { get; }

        public TransitionKey(string name)
            : this(name, null)
        {
        }

        public TransitionKey(string name, object groupModel)
        {
            Name = name;
            GroupModel = groupModel;
        }
    }
}
