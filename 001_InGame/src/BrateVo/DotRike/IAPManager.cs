/*
 * Wraps Unity IAP: the constructor turns product masters into product definitions with per-store
 * ids and starts store initialization, and the store then calls back into OnInitialized,
 * ProcessPurchase and OnPurchaseFailed. BuyProductAsync starts a purchase that is settled later
 * through one shared TaskCompletionSource, so only the latest request gets an outcome and starting
 * another cancels the pending one. Success resolves with null, a store failure with a localized
 * message, and setup problems fault the task. The controller and extension provider are static, so
 * once set they are shared by every instance.
 */
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Pages;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using GeneratedCommon.Api;
using UnityEngine.Purchasing;
using ApplicationException = GeneratedCommon.Api.ApplicationException;

namespace BrateVo.DotRike
{
	/// <summary>
	/// IAP(In-App-Purchase)を管理するクラス
	/// </summary>
	public class IAPManager : IStoreListener
    {
		/// <summary>
		/// Set only in OnInitialized; both being non-null is what IsInitialized checks.
		/// </summary>
		private static IStoreController _storeController;
		private static IExtensionProvider _storeExtensionProvider;

		private GameModel _game;
		private ILoading _loading;
		private TaskCompletionSource<string> _tcs;
		private List<BillingProduct> _products = new List<BillingProduct>();

		public IAPManager(GameModel game, ILoading loading)
        {
            _game = game;
            _loading = loading;
            // Products must be built first, since InitializePurchasing registers whatever is in
            // _products at that moment.
            CreateProducts(_game.Masters);
            InitializePurchasing();
        }

        /// <summary>
        /// プロダクトと接続を初期化する。
        /// </summary>
        private void InitializePurchasing()
		{
			// A later instance whose static controller is already set returns here without
			// registering its products again.
			if (IsInitialized())
            {
				return;
            }

			var module = StandardPurchasingModule.Instance();
			module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
			var builder = ConfigurationBuilder.Instance(module);
			builder.Configure<IMicrosoftConfiguration>().useMockBillingSystem = false;
            foreach (var product in _products)
            {
                builder.AddProduct(product.Id, product.Type, product.StoreIDs);
            }
            // Initialization is asynchronous; until OnInitialized runs, purchases fault with the
            // not-initialized error and prices show "-".
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// プロダクトと接続が初期化されていることを確認するメソッド
        /// </summary>
        /// <returns>接続ができているか</returns>
        private bool IsInitialized()
        {
            return _storeController != null && _storeExtensionProvider != null;
        }

		/// <summary>
        /// プロダクトの購入を行う
        /// </summary>
        /// <param name="productMasterId">購入項目のid</param>
        /// <returns>購入失敗時のメッセージ</returns>
		public Task<string> BuyProductAsync(int productMasterId)
        {
            // Runs the purchase under the loading helper; the returned task completes only when
            // the store reports an outcome, not when InitiatePurchase returns.
            return (Task<string>)_loading.LoadingOn(_ => BuyProductAsyncInternal(productMasterId));
        }

		private Task<string> BuyProductAsyncInternal(int productMasterId)
		{
			// Store product ids are the master id as text, so master 101 is looked up as "101".
			var productId = productMasterId.ToString();
			// Only one purchase is tracked; a pending earlier request is cancelled before its
			// source is replaced.
			if (_tcs != null)
				_tcs.TrySetCanceled();
			_tcs = new TaskCompletionSource<string>();
			try
			{
				if (IsInitialized())
				{
					var product = _storeController.products.WithID(productId);
					if (product != null && product.availableToPurchase)
					{
						Debug.Log(string.Format("Purchasing product asychronously: '{0}' - '{1}'", product.definition.id, product.definition.storeSpecificId));
						// The outcome arrives later through ProcessPurchase or OnPurchaseFailed,
						// which complete _tcs.
						_storeController.InitiatePurchase(product);
					}
					else
					{
						Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
						_tcs.TrySetException(new ApplicationException(ApplicationErrorType.InvalidRequestValue, string.Format(TermDefinition.PurchaseDialog.ProductNotSaleErrorMessageFormat, productId)));
					}
				}
				else
				{
					Debug.Log("BuyProductID FAIL. Not initialized.");
					_tcs.TrySetException(new ApplicationException(ApplicationErrorType.Unauthorized, TermDefinition.PurchaseDialog.InAppPurchaseNotInirializedErrorMessage));
				}
			}
			catch (Exception e)
			{
				// Any exception from the store becomes a faulted task rather than propagating to
				// the caller.
				Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
				_tcs.TrySetException(new ApplicationException(ApplicationErrorType.InvalidRequestValue, string.Format(TermDefinition.PurchaseDialog.UnexpectedPurchaseErrorMessageFormat, e)));
			}
			return _tcs.Task;
		}

		/// <summary>
		/// プロダクトの購入を復元する場合は、このメソッド
		/// </summary>
		public void RestorePurchases()
		{
			// Restoring needs a live connection and is attempted only on iPhone and macOS through
			// the Apple extension; elsewhere it just logs.
			if (!IsInitialized())
			{
				Debug.Log("RestorePurchases FAIL. Not initialized.");
				return;
			}
			if (Application.platform == RuntimePlatform.IPhonePlayer ||
				Application.platform == RuntimePlatform.OSXPlayer)
			{
				Debug.Log("RestorePurchases started ...");
				var apple = _storeExtensionProvider.GetExtension<IAppleExtensions>();
				apple.RestoreTransactions((result) =>
				{
					Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
				});
			}
			else
			{
				Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
			}
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			Debug.Log("OnInitialized: PASS");
			_storeController = controller;
			_storeExtensionProvider = extensions;
		}

        public void OnInitializeFailed(InitializationFailureReason error)
		{
			// A failed initialization leaves the controller null, so later purchases fault with
			// the not-initialized error.
			Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			// Any recognized purchase grants the product and resolves the pending request, if
			// there is one, with a null message.
			foreach (var product in _products)
			{
				if (string.Equals(args.purchasedProduct.definition.id, product.Id, StringComparison.Ordinal))
				{
					Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", product.Id));
					// The product is granted before the pending request is resolved and before the
					// store is told the purchase is complete.
					OnPurchaseCompleted(product.Id);
					if (_tcs != null)
						_tcs.TrySetResult(null);
					return PurchaseProcessingResult.Complete;
				}
			}
			Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
			if (_tcs != null)
				_tcs.TrySetException(new ApplicationException(ApplicationErrorType.InvalidRequestValue, string.Format(TermDefinition.PurchaseDialog.ProductNotFoundErrorMessageFormat, args.purchasedProduct.definition.id)));
			// Returning Pending leaves an unrecognized purchase unconfirmed with the store.
			return PurchaseProcessingResult.Pending;
		}

        private void OnPurchaseCompleted(string productId)
        {
			// Parsing the store id recovers the master id, e.g. "101" becomes 101.
			if (!int.TryParse(productId, out int productMasterId))
			{
				throw new ApplicationException(ApplicationErrorType.InvalidRequestValue, string.Format(TermDefinition.PurchaseDialog.UnexpectedPurchaseErrorMessageFormat, productId));
			}

			_game.ProductModel.Purchase(productMasterId);
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
			// Failures resolve the task with a message rather than faulting it, so callers tell
			// success (null) from failure by the string.
			if (_tcs != null)
			{
				string errorMessage = "";
				switch (failureReason)
				{
				case PurchaseFailureReason.PurchasingUnavailable:
					// Purchasing 初期化失敗
					errorMessage = TermDefinition.PurchaseDialog.PurchasingUnavailableMessage;
					break;
				case PurchaseFailureReason.UserCancelled:
					// ユーザーによるキャンセル
					errorMessage = TermDefinition.PurchaseDialog.UserCancelledMessage;
					break;
				case PurchaseFailureReason.ExistingPurchasePending:
					// 処理中
					errorMessage = TermDefinition.PurchaseDialog.ExistingPurchasePendingMessage;
					break;
				case PurchaseFailureReason.ProductUnavailable:
					// 在庫切れ
					errorMessage = TermDefinition.PurchaseDialog.ProductUnavailableMessage;
					break;
				case PurchaseFailureReason.SignatureInvalid:
					// Payload検証失敗
					errorMessage = TermDefinition.PurchaseDialog.SignatureInvalidMessage;
					break;
				case PurchaseFailureReason.PaymentDeclined:
					// ブロックされている
					errorMessage = TermDefinition.PurchaseDialog.PaymentDeclinedMessage;
					break;
				default:
					// その他
					errorMessage = TermDefinition.PurchaseDialog.UnknownPurchaseErrorMessage;
					break;
				}
				_tcs.TrySetResult(errorMessage);
			}
		}

		public void CreateProducts(MasterRepository masters)
        {
            // Rebuilds the list from scratch; masters without ProductIds are skipped and so cannot
            // be bought.
            _products.Clear();
            foreach (var productMaster in masters.Products)
            {
                if (productMaster.ProductIds != null)
                {
                    var iDs = new IDs();
                    foreach (var platformId in productMaster.ProductIds)
                    {
                        // Each platform id is registered under its Unity store name; a platform
                        // with no store name passes null.
                        iDs.Add(platformId.ItemId, platformId.Platform.ToUnityPlatformName());
                    }
                    _products.Add(new BillingProduct(productMaster.Id.ToString(), productMaster.ProductType, iDs));
                }
            }
        }

        public class BillingProduct
        {
            public string Id { get; private set; }
            public ProductType Type { get; private set; }

            public IDs StoreIDs { get; private set; }

			public BillingProduct(string id, ProductType type, IDs storeIDs)
            {
                Id = id;
                Type = type;
                StoreIDs = storeIDs;
            }
        }

        private Product GetProduct(int productMasterId)
		{
			if (IsInitialized())
			{
				var productId = productMasterId.ToString();
				return _storeController.products.WithID(productId);
			}
			return null;
		}

		/// <summary>
		/// Shows "-" while the store is not initialized or the product is unknown to it.
		/// </summary>
		public string GetLocalizedPriceString(int productMasterId)
		{
			var product = GetProduct(productMasterId);
			if (product == null)
			{
				return "-";
			}

			return product.metadata.localizedPriceString;
		}
	}
}
