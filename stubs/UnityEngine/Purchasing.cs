// Stand-in for the Unity IAP billing service (UnityEngine.Purchasing), not the store: only the
// members InAppScript calls. It answers unpaid: a purchase fails and a restore finds nothing.
// Only a test's own call to StandInStore.MarkPaid makes a product paid; then a purchase and a
// restore deliver it through ProcessPurchase.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable
	}

	public enum PurchaseFailureReason
	{
		PaymentDeclined
	}

	public class ProductDefinition
	{
		public string id;
	}

	public class Product
	{
		public ProductDefinition definition;
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController
	{
		void InitiatePurchase(string productId);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>();
	}

	public interface IAppleExtensions
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		internal List<Product> products = new List<Product>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			// The product type is dropped here, whereas Unity IAP keeps it in the product's
			// definition.
			products.Add(new Product { definition = new ProductDefinition { id = id } });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StandInStore store = new StandInStore(listener, builder.products);
			// OnInitialized runs at once, inside Initialize, unlike Unity IAP, where it arrives
			// later once the store answers.
			listener.OnInitialized(store, store);
		}
	}

	public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		private static HashSet<string> paid = new HashSet<string>();
		private IStoreListener listener;
		private List<Product> products;

		internal StandInStore(IStoreListener listener, List<Product> products)
		{
			this.listener = listener;
			this.products = products;
		}

		/// <summary>
		/// For tests only: the store then counts the product as paid.
		/// </summary>
		public static void MarkPaid(string productId)
		{
			paid.Add(productId);
		}

		public void InitiatePurchase(string productId)
		{
			Product product = products.Find(p => p.definition.id == productId);
			if (paid.Contains(productId))
			{
				listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
			}
			else
			{
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			}
		}

		public T GetExtension<T>()
		{
			return (T)(object)this;
		}

		public void RestoreTransactions(Action<bool> callback)
		{
			foreach (Product product in products.FindAll(p => paid.Contains(p.definition.id)))
			{
				listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
			}
			callback(true);
		}
	}
}
