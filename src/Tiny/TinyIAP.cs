using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using PRIDALIN.ArenaStars;

/// <summary>
/// In-app purchases through the store: the star shard packs and the packages of the shop defs are the products. A
/// purchase the store takes is verified by the game's server through the platform before the
/// player is rewarded, and only then confirmed to the store.
/// </summary>
public static class TinyIAP
{
	[Serializable]
	class StoreReceipt
	{
		public string Store;
		public string TransactionID;
		public string Payload;
	}

	class Purchase
	{
		public Action<PurchaseResult> onSuccess;
		public Action<string> onFailure;
		public Action onFinished;
	}

	class Listener : IStoreListener
	{
		public Action onInitialized;
		public Action<InitializationFailureReason> onInitializeFailed;

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			_controller = controller;
			onInitialized.SafeInvoke();
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			_controller = null;
			onInitializeFailed.SafeInvoke(error);
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			Product product = e.purchasedProduct;
			string id = product.definition.id;
			StoreReceipt receipt = JsonUtility.FromJson<StoreReceipt>(product.receipt);
			string payload = receipt != null ? receipt.Payload : null;
			if (string.IsNullOrEmpty(payload) || TinyPlatform.platform == null)
			{
				Finish(id, null, "no receipt to verify");
				return PurchaseProcessingResult.Complete;
			}
			TinyPlatform.platform.VerifyPurchasePayload(id, payload, result =>
			{
				_controller.ConfirmPendingPurchase(product);
				Finish(id, result, "purchase not verified");
			});
			return PurchaseProcessingResult.Pending;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			Finish(product.definition.id, null, reason.ToString());
		}
	}

	static IStoreController _controller;
	static Listener _listener;
	static readonly Dictionary<string, Purchase> _purchases = new Dictionary<string, Purchase>();

	public static bool IsInitialized
	{
		get { return _controller != null; }
	}

	/// <summary>
	/// Connects to the store with the shop's products; one of the callbacks runs when it is done.
	/// </summary>
	public static void Initialize(Action onSuccess, Action<InitializationFailureReason> onFailure)
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		if (DefManager.shopDefsFile != null && DefManager.shopDefsFile.starShardItems != null)
		{
			foreach (IAPStarShardItemDef item in DefManager.shopDefsFile.starShardItems)
			{
				if (!string.IsNullOrEmpty(item.identifier))
				{
					builder.AddProduct(item.identifier, ProductType.Consumable);
				}
			}
		}
		if (DefManager.shopDefsFile != null && DefManager.shopDefsFile.packages != null)
		{
			foreach (IAPPackageDef package in DefManager.shopDefsFile.packages)
			{
				if (!string.IsNullOrEmpty(package.identifier))
				{
					builder.AddProduct(package.identifier, ProductType.Consumable);
				}
			}
		}
		_purchases.Clear();
		_listener = new Listener { onInitialized = onSuccess, onInitializeFailed = onFailure };
		UnityPurchasing.Initialize(_listener, builder);
	}

	public static Product GetProduct(string identifier)
	{
		return _controller != null ? _controller.products.WithID(identifier) : null;
	}

	/// <summary>
	/// Buys the product: onSuccess gets the server's verified result, onFailure the reason it did
	/// not go through, and onFinished runs after either.
	/// </summary>
	public static void PurchaseIdentifier(string identifier, bool consumable, Action<PurchaseResult> onSuccess, Action<string> onFailure = null, Action onFinished = null)
	{
		if (_controller == null)
		{
			onFailure.SafeInvoke("store not initialized");
			onFinished.SafeInvoke();
			return;
		}
		if (_purchases.ContainsKey(identifier))
		{
			onFailure.SafeInvoke("purchase already in progress");
			onFinished.SafeInvoke();
			return;
		}
		_purchases[identifier] = new Purchase { onSuccess = onSuccess, onFailure = onFailure, onFinished = onFinished };
		_controller.InitiatePurchase(identifier);
	}

	static void Finish(string identifier, PurchaseResult result, string failure)
	{
		Purchase purchase;
		if (!_purchases.TryGetValue(identifier, out purchase))
		{
			return;
		}
		_purchases.Remove(identifier);
		if (result != null)
		{
			purchase.onSuccess.SafeInvoke(result);
		}
		else
		{
			Debug.LogWarning("[TinyIAP] " + identifier + ": " + failure);
			purchase.onFailure.SafeInvoke(failure);
		}
		purchase.onFinished.SafeInvoke();
	}
}
