/*
 * Wraps one ExpeditionTicketMaster so the ticket shop list can bind a cell to it; Master is fixed
 * by the constructor and raises no change notification.
 */
namespace BrateVo.DotRike.Pages.Home
{
    using GeneratedCommon.Data;
    using GeneratedCommon.Tasks;
    using BrateVo.DotRike.Game;
    using BrateVo.DotRike.Game.Children;
    using TaskNavigation;
    using TaskNavigation.Navigatables.Dialogs;
    using BrateVo.Drama.ViewModels;
    using BrateVo.DotRike.Dialog;


    public class TicketShopContentModel : BindableBase
    {
        public ExpeditionTicketMaster Master { get; private set; }

        public TicketShopContentModel(ExpeditionTicketMaster master)
        {
            this.Master = master;
        }
    }
}
