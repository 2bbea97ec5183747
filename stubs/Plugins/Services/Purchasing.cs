// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that knows the products asked for but takes no payment, so every purchase fails unless a test calls UnityPurchasing.SetPaymentsSucceed.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription,
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown,
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		DuplicateTransaction,
		Unknown,
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending,
	}

	public interface IPurchasingModule
	{
	}

	public interface IExtensionProvider
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule sInstance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() => sInstance;
	}

	public class ProductDefinition
	{
		public string id { get; }
		public string storeSpecificId { get; }
		public ProductType type { get; }

		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			storeSpecificId = id;
			this.type = type;
		}
	}

	/// <summary>What the store says of a product, in the player's currency.</summary>
	public class ProductMetadata
	{
		public string localizedPriceString { get; }
		public string localizedTitle { get; }
		public string localizedDescription { get; }
		public string isoCurrencyCode { get; }
		public decimal localizedPrice { get; }

		public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
		{
			localizedPriceString = priceString;
			localizedTitle = title;
			localizedDescription = description;
			isoCurrencyCode = currencyCode;
			this.localizedPrice = localizedPrice;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		/// <summary>
		/// Always true in this stub, whereas Unity IAP takes it from the store's answer for each
		/// product.
		/// </summary>
		public bool availableToPurchase => true;
		/// <summary>Set once bought: the store's proof of purchase (JSON: Store, TransactionID, Payload).</summary>
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
		public bool hasReceipt => !string.IsNullOrEmpty(receipt);

		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
		}
	}

	public class ProductCollection
	{
		readonly List<Product> mProducts;

		internal ProductCollection(List<Product> products)
		{
			mProducts = products;
		}

		public Product[] all => mProducts.ToArray();

		public Product WithID(string id) => mProducts.Find(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }

		internal PurchaseEventArgs(Product product)
		{
			purchasedProduct = product;
		}
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	/// <summary>The products the game will sell, made ready for UnityPurchasing.Initialize.</summary>
	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			// Ignores the modules passed in, unlike Unity IAP, which builds the configuration from
			// them.
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			if (!products.Exists(p => p.id == id))
				products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		static bool sPaymentsSucceed;
		static int sTransactions;

		/// <summary>Stand-in only, for tests: whether the player's payments go through.</summary>
		public static void SetPaymentsSucceed(bool succeed)
		{
			sPaymentsSucceed = succeed;
		}

		/// <summary>Connects to the store; the listener hears OnInitialized with every product asked for, or OnInitializeFailed when none was.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			var products = builder.products.ConvertAll(d => new Product(d, Metadata(d)));
			// Calls OnInitialized at once, inside Initialize, whereas Unity IAP reports
			// initialization later, after the store has answered.
			listener.OnInitialized(new Store(listener, new ProductCollection(products)), new Extensions());
		}

		// The store's catalogue entry: the product's id as its title, at the lowest price tier.
		static ProductMetadata Metadata(ProductDefinition d)
		{
			const decimal price = 0.99m;
			return new ProductMetadata("$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), d.id, string.Empty, "USD", price);
		}

		class Extensions : IExtensionProvider
		{
		}

		class Store : IStoreController
		{
			readonly IStoreListener mListener;
			readonly HashSet<Product> mPending = new HashSet<Product>();

			public Store(IStoreListener listener, ProductCollection products)
			{
				mListener = listener;
				this.products = products;
			}

			public ProductCollection products { get; }

			public void InitiatePurchase(string productId)
			{
				Product p = products.WithID(productId);
				if (p == null)
				{
					mListener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable), null), PurchaseFailureReason.ProductUnavailable);
					return;
				}
				InitiatePurchase(p);
			}

			/// <summary>Asks the player to pay: declined here unless a test made payments succeed; a paid product gets a receipt and goes to ProcessPurchase.</summary>
			public void InitiatePurchase(Product product)
			{
				if (mPending.Contains(product))
				{
					mListener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
					return;
				}
				if (!sPaymentsSucceed)
				{
					mListener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				string id = "GPA.standin-" + (++sTransactions);
				string json = JsonUtility.ToJson(new PurchaseData { orderId = id, productId = product.definition.id, purchaseToken = id });
				// The signature is always empty in this stub, whereas Google Play signs the
				// purchase data it returns.
				string payload = JsonUtility.ToJson(new GooglePayload { json = json, signature = string.Empty });
				product.transactionID = id;
				product.receipt = JsonUtility.ToJson(new Receipt { Store = "GooglePlay", TransactionID = id, Payload = payload });
				// ProcessPurchase runs synchronously within InitiatePurchase here, whereas Unity
				// IAP delivers it later, once the store reports the payment.
				if (mListener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
					mPending.Add(product);
			}

			public void ConfirmPendingPurchase(Product product)
			{
				mPending.Remove(product);
			}
		}

		[Serializable]
		class PurchaseData
		{
			public string orderId;
			public string productId;
			public string purchaseToken;
		}

		[Serializable]
		class GooglePayload
		{
			public string json;
			public string signature;
		}

		[Serializable]
		class Receipt
		{
			public string Store;
			public string TransactionID;
			public string Payload;
		}
	}
}
