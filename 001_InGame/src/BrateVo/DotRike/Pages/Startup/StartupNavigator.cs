/*
 * Runs the startup flow as a state machine with one registered state, the title page. Each run
 * shows StartupTitlePage with a new model, waits for the NavigationType the page produces, and
 * maps it to a transition key. "Home" and "Dungeon" keys leave the startup group, while Refresh
 * re-enters the title. For tutorial and opening, the key carries a dungeon group model built by
 * StartupGroupModel. An optional delegate passed to the constructor supplies a common transition
 * for every page.
 */
using TaskNavigation.Navigation;
using System;
using TaskNavigation;
using TaskNavigation.Behaviours;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using BrateVo.DotRike.Pages.Dungeon;
using BrateVo.DotRike.Pages.Home;

namespace BrateVo.DotRike.Pages.Startup
{
    /// <summary>
    /// Integer state ids for the state machine. Only StartupTitle is registered by this navigator.
    /// </summary>
    class StartupVisualState
    {
        public const int Close = 0;
        public const int StartupTitle = 1;
    }

    public class StartupNavigator : GroupModelStateMachinePageNavigatorBase<StartupGroupModel>
    {
        readonly Func<object, StateMachinePageNavigatorBase, Transition> _commonTransition;

        public StartupNavigator(StartupGroupModel groupModel, Func<object, StateMachinePageNavigatorBase, Transition> commonTransition = null) : base(groupModel)
        {
            this._commonTransition = commonTransition;
        }

        protected override Transition GetCommonTransition(object dataContext, StateMachinePageNavigatorBase pageNavigator)
        {
            // Returns null when no common transition delegate was supplied.
            return this._commonTransition == null ? null : this._commonTransition(dataContext, pageNavigator);
        }

        protected override void Initialize()
        {
            // The title page is the only state, so every run starts and ends with it.
            this.AddState(StartupVisualState.StartupTitle, this.RunStartupTitle);
        }

        Task<TransitionKey> RunStartupTitle(CancellationToken ct)
        {
            // A new title model is created on every run, so a Refresh starts from clean page
            // state.
            return this.RunAsync<StartupTitlePage>(this.GroupModel.GetStartupTitle(), this.StartupTitleTransition, ct);
        }

        Transition StartupTitleTransition(StartupTitlePage page)
        {
            // The transition waits on the task returned by the page's AwaitGameStart and turns its
            // value into the next key.
            return new Transition
            {
                Transition.Item(c => page.AwaitGameStart(c),
                navigation =>
                {
                    switch (navigation)
                    {
                        case NavigationType.Refresh:
                            // Refresh re-runs the title state, for example after the language or
                            // settings change.
                            return new TransitionKey("StartupTitle");

                        case NavigationType.Dungeon:
                            // A plain Dungeon key carries no model, unlike the tutorial and
                            // opening cases.
                            return new TransitionKey("Dungeon");

                        case NavigationType.Tutorial:
                            var tutorialModel = this.GroupModel.CreateTutorialDungeonGroupModel();
                            return new TransitionKey("Dungeon", tutorialModel);

                        case NavigationType.Opening:
                            var openingModel = this.GroupModel.CreateOpeningDungeonGroupModel();
                            return new TransitionKey("Dungeon", openingModel);

                        case NavigationType.Forward:
                        // Forward and any unlisted value both lead to Home.
                        default:
                            return new TransitionKey("Home");
                    }
                })
            };
        }
    }
}
