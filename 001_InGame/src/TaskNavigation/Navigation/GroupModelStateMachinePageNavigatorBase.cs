namespace TaskNavigation.Navigation
{
    /// <summary>
    /// A navigator over a group of pages that share one group model.
    /// </summary>
    public abstract class GroupModelStateMachinePageNavigatorBase<TGroupModel> : StateMachinePageNavigatorBase
    {
        public TGroupModel GroupModel { get; }

        protected GroupModelStateMachinePageNavigatorBase(TGroupModel groupModel)
        {
            GroupModel = groupModel;
        }
    }
}
