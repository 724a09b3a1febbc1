using System.Threading;
using System.Threading.Tasks;
using TaskNavigation.Behaviours;
using TaskNavigation.Navigatables.Dialogs;
using TaskNavigation.Navigation;
using WelneLio;

namespace DotRike.Tests.Navigation
{
    // Views for the navigation tests; the engine stand-in builds their prefabs from these classes.

    public class NavTestScene : MainSceneBase
    {
    }

    public abstract class NavTestPage : PageViewBase<NavTestScene>
    {
        /// <summary>Completed by the test with the route to go to (null: no way on); new on every visit.</summary>
        public TaskCompletionSource<string> Next { get; private set; }

        public Task<string> AwaitNext(CancellationToken ct)
        {
            Next = new TaskCompletionSource<string>();
            return Next.Task;
        }
    }

    public class NavTestPageA : NavTestPage, INonrecyclablePage
    {
    }

    public class NavTestPageB : NavTestPage
    {
    }

    /// <summary>
    /// One state showing <typeparamref name="TPage"/> with the group model; the page's answer names
    /// the next route.
    /// </summary>
    public class NavTestNavigator<TPage> : GroupModelStateMachinePageNavigatorBase<string>
        where TPage : NavTestPage
    {
        readonly Transition _common;

        public NavTestNavigator(string groupModel, Transition common = null)
            : base(groupModel)
        {
            _common = common;
        }

        protected override void Initialize()
        {
            AddState(1, ct => RunAsync<TPage>(GroupModel, page => new Transition
            {
                Transition.Item(page.AwaitNext, name => name == null ? null : new TransitionKey(name, name + " model")),
            }, ct));
        }

        protected override Transition GetCommonTransition(object dataContext, StateMachinePageNavigatorBase pageNavigator) => _common;
    }

    public class NavTestDialogModel
    {
    }

    [DataContextType(typeof(NavTestDialogModel))]
    public class NavTestResultDialog : ResultDialogBase<int>
    {
    }
}
