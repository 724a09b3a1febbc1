/*
 * Holds the ticket shop's product rows and a live ticket count. The rows are built once from the
 * expedition setting master. The count is copied from ExpeditionModel when the model is first
 * attached and kept current through the model's change stream.
 */
namespace BrateVo.DotRike.Pages.Home
{
    using WelneLio.ComponentModel;
    using BrateVo.DotRike.Game.Children;
    using System.Linq;
    using System.Collections.Generic;
    using BrateVo.DotRike.Game;
    using System.ComponentModel;

    public class TicketShopDialogModel : DisposeOnDetachingBindableBase
    {
        /// <summary>チケット補充可能マスター一覧</summary>
        public TicketShopContentModel[] ContentModels;

        /// <summary>拡張無料クエストリポジトリ</summary>
        private ExpeditionModel _model;

        /// <summary>拡張設定マスター</summary>
        private GameSettingMasterExpedition _setting;

        /// <summary>拡張チケット購入可能上限</summary>
        public int ExpeditionTicketPurchaseUpperLimit => this._setting.ExpeditionTicketPurchaseUpperLimit;

        public TicketShopDialogModel(MasterRepository Masters, ExpeditionModel expeditionModel)
        {
            this._model = expeditionModel;
            this._setting = Masters.ExpeditionSettingMaster;
            // ToArray builds the rows once here, so later changes to the master do not add or
            // remove rows.
            this.ContentModels = CreateContentModels(Masters.ExpeditionSettingMaster.ExpeditionTicketMasters).ToArray();
        }

        private IEnumerable<TicketShopContentModel> CreateContentModels(IEnumerable<ExpeditionTicketMaster> masters)
        {
            return masters.Select(x => new TicketShopContentModel(x));
        }

        protected override void OnFirstAttaching()
        {
            base.OnFirstAttaching();

            // The subscription is held in Disposables and the current value is read right after
            // it, so the count is correct even before the first change event.
            this.Disposables.Add(this._model.ExpeditionTicketChanged.Subscribe(x => this.ExpeditionTicket = x));

            this.ExpeditionTicket = this._model.ExpeditionTicket;
        }

        public string DebugGetTicketDetail()
        {
            return $"DEBUG チケット詳細\n\n有料分:\n {this._model.PurchasedExpeditionTicket}\n無料分:\n {this._model.FreeExpeditionTicket}";
        }

        public int ExpeditionTicket
        {
            // SetProperty raises the cached ExpeditionTicketProperty args, and the dialog listens
            // for that property by name.
            set => base.SetProperty(ref this._value.ExpeditionTicket, value, ExpeditionTicketProperty);
            get => this._value.ExpeditionTicket;
        }
        private static readonly PropertyChangedEventArgs ExpeditionTicketProperty = new PropertyChangedEventArgs(nameof(ExpeditionTicket));

        /// <summary>
        /// Backing storage for the notifying property, kept in one struct.
        /// </summary>
        private NotifyRecord _value;
        private struct NotifyRecord
        {
            public int ExpeditionTicket;
        }
    }
}
