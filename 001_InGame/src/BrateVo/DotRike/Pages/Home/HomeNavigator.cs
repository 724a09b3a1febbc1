/*
 * Drives the home screen as a page state machine: one state runs HomePage with the group model's
 * home data and waits on the page's awaiters for the next move. A dungeon-button result or a
 * finished expedition becomes a DungeonGroupModel carried by a "Dungeon" key, while the startup
 * and ranch requests yield plain keys with no model. An optional delegate passed to the
 * constructor supplies the common transition.
 */
namespace BrateVo.DotRike.Pages.Home
{
    using TaskNavigation.Navigation;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using System.Threading;
    using System.Threading.Tasks;
    using System;
    using Dungeon;
    using DotRike.ResourceModel;
    using GeneratedCommon;
    using DotRike.Dialog;
    using TaskNavigation.Navigatables.Dialogs;
    using UniRx;
    using Drama.ViewModels;

    /// <summary>
    /// Integer ids for navigator states; Initialize here registers only Home.
    /// </summary>
    class HomeVisualState
    {
        public const int Close = 0;
        public const int Home = 1;
    }

    public class HomeNavigator : GroupModelStateMachinePageNavigatorBase<HomeGroupModel>
    {
		/// <summary>
		/// Optional; while it is null, GetCommonTransition returns null instead of calling it.
		/// </summary>
		private readonly Func<object, StateMachinePageNavigatorBase, Transition> _commonTransition;

		public HomeNavigator(HomeGroupModel groupModel, Func<object, StateMachinePageNavigatorBase, Transition> commonTransition = null)
			: base(groupModel)
		{
			this._commonTransition = commonTransition;
		}

		protected override Transition GetCommonTransition(object dataContext, StateMachinePageNavigatorBase pageNavigator)
		{
            if (_commonTransition == null)
            {
                return null;
            }
            else
            {
				return this._commonTransition(dataContext, pageNavigator);
			}
		}

        protected override void Initialize()
        {
            this.AddState(HomeVisualState.Home, RunHome);
        }

        private Task<TransitionKey> RunHome(CancellationToken ct)
        {
            // Runs HomePage against GroupModel.GetHome() and lets HomeTransition build the mapping
            // from page awaiters to transition keys; ct is passed through to cancel the run.
            return this.RunAsync<HomePage>(this.GroupModel.GetHome(), HomeTransition, ct);
        }

        private Transition HomeTransition(HomePage page)
        {
            var transition = new Transition();

            // The factory is chosen by ExecMode: a normal run uses the master ids, floor and
            // player level, a replay uses the stored adventure result, the opening has its own
            // factory, and a JSON replay is built from the replay string. For any other ExecMode,
            // model stays null and the key is still returned with it.
            transition.Add(Transition.Item(page.AwaitClickDungeonButton, (DungeonGroupModelParameter result) =>
            {
                DungeonGroupModel model = null;
                switch (result.ExecMode) 
                {
                    case DungeonGroupModel.ExecMode.Dungeon:
                        {
                            model = this.GroupModel.CreateDungeonGroupModel(result.DungeonMasterId, result.CharacterMasterId, result.SelectedFloorNumber, result.PlayerLevel);
                            break;
                        }
                    case DungeonGroupModel.ExecMode.DungeonReplay:
                        {
                            model = this.GroupModel.CreateDungeonGroupModel(result.AdventureResult);
                            break;
                        }
                    case DungeonGroupModel.ExecMode.Opening:
                        {
                            model = this.GroupModel.CreateOpeningDungeonGroupModel();
                            break;
                        }
                    case DungeonGroupModel.ExecMode.DungeonReplayFromJson:
                        {
                            model = this.GroupModel.CreateDungeonGroupModel(result.DungeonReplayDataJson);
                            break;
                        }
                    default:
                        break;
                }
                return new TransitionKey("Dungeon", model);
            }));

            // A finished expedition also leads to the Dungeon key, with the model created from the
            // ExpeditionResult.
            transition.Add(Transition.Item(page.AwaitExpeditionFinished, (ExpeditionResult result) =>
            {
                var model = this.GroupModel.CreateDungeonGroupModel(result);
                return new TransitionKey("Dungeon", model);
            }));

            transition.Add(Transition.Item(page.AwaitStartUp, () => new TransitionKey("StartupTitle")));
            transition.Add(Transition.Item(page.AwaitClickRanchButton, () => new TransitionKey("Ranch")));
            return transition;
        }
    }
}
