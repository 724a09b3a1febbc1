/*
 * Runs the dungeon page as the only state of this navigator and turns what the page returns into
 * the next state. The dungeon state shows DungeonPage bound to the group model's dungeon data and
 * waits on the page's AwaitReturn. A returned Title type leads to "StartupTitle", Tutorial reopens
 * "Dungeon" with a tutorial model, and every other type leads to "Home" with a model built from
 * the returned adventure result.
 */
using InGame;
using System;
using System.Threading;
using System.Threading.Tasks;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation.Navigation;

namespace BrateVo.DotRike.Pages.Dungeon
{
    public class DungeonNavigator : GroupModelStateMachinePageNavigatorBase<DungeonGroupModel>
    {
        private readonly Func<object, StateMachinePageNavigatorBase, Transition> _commonTransition;

        public DungeonNavigator(DungeonGroupModel groupModel, Func<object, StateMachinePageNavigatorBase, Transition> commonTransition = null)
            : base(groupModel)
        {
            _commonTransition = commonTransition;
        }

        protected override Transition GetCommonTransition(object dataContext, StateMachinePageNavigatorBase pageNavigator)
        {
            // Without a delegate from the constructor there is no common transition, and null is
            // returned.
            return _commonTransition == null ? null : _commonTransition(dataContext, pageNavigator);
        }

        protected override void Initialize() 
						=> AddState(DungeonVisualState.Dungeon, RunDungeon);

        private Task<TransitionKey> RunDungeon(CancellationToken ct)
            => RunAsync<DungeonPage>(GroupModel.GetDungeon(), DungeonTransition, ct);

        private Transition DungeonTransition(DungeonPage page)
        {
            var transition = new Transition();

            // Waits for the page's first returned parameter, then maps its navigation type to the
            // next key.
            transition.Add(Transition.Item<HomeGroupModelParameter>(
                c => page.AwaitReturn(c),
                navigation =>
                {
                    switch (navigation.NavigationType)
                    {
                        case NavigationType.Title:
                            return new TransitionKey("StartupTitle");

                        case NavigationType.Tutorial:
                            // チュートリアル
                            var model = GroupModel.CreateModelForTutorial();
                            return new TransitionKey("Dungeon", model);

                        default:
                            var grupuModel = GroupModel.CreateModel(navigation.AdventureResult);
                            return new TransitionKey("Home", grupuModel);
                    }
                }));

            return transition;
        }
    }
}
