/*
 * Registers one non-consumable product with Unity IAP when the component starts, and keeps the
 * controller and extensions that the store hands back. BuyAllItems and RestorePurchases go through
 * those. Whenever that product is delivered, whether bought or restored, buyComplete is called on
 * the scene's MainScript.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The one purchase of the game, all items, through Unity IAP.
/// </summary>
public class InAppScript : MonoBehaviour, IStoreListener
{
	private const string ALL_ITEMS = "allitems";
	private IStoreController storeController;
	private IExtensionProvider storeExtensions;

	void Start()
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		builder.AddProduct(ALL_ITEMS, ProductType.NonConsumable);
		UnityPurchasing.Initialize(this, builder);
	}

	public void BuyAllItems()
	{
		// Until OnInitialized has stored the controller, a purchase request is silently dropped;
		// RestorePurchases likewise waits for the extensions.
		if (storeController != null)
		{
			storeController.InitiatePurchase(ALL_ITEMS);
		}
	}

	public void RestorePurchases()
	{
		if (storeExtensions != null)
		{
			// A restored purchase arrives through ProcessPurchase.
			storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(delegate (bool result)
			{
				Debug.Log("RestorePurchases: " + result);
			});
		}
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		storeController = controller;
		storeExtensions = extensions;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("OnInitializeFailed: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		if (e.purchasedProduct.definition.id == ALL_ITEMS)
		{
			FindObjectOfType<MainScript>().buyComplete();
		}
		// Complete is returned for every product, matched or not, so the store treats each
		// delivery as finished.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log("OnPurchaseFailed: " + failureReason);
	}
}
