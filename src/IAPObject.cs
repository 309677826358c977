/*
 * Sets up Unity's in-app purchasing once and passes its results to the menu. CheckIAP registers
 * four consumable products whose ids end in crystalsx1 to crystalsx4. When the store is ready, the
 * controller is kept and MenuUI.IAPInitialized is set. Every later purchase outcome goes to the
 * MenuUI found in the scene.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store's listener. It offers the four crystal packs that MenuUI.PurchasePack buys, and reports
/// each purchase or failure through MenuUI.buyAppCallback with the pack's key (e.g. "crystalsx2").
/// </summary>
public class IAPObject : MonoBehaviour, IStoreListener
{
    public IStoreController m_Controller;

    public void CheckIAP()
    {
        // A stored controller means setup already succeeded, so repeated calls do nothing; after a
        // failure it stays null and the next call tries again.
        if (m_Controller != null)
        {
            return;
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        for (int i = 1; i <= 4; i++)
        {
            builder.AddProduct("com.rallerex.atgame.crystalsx" + i, ProductType.Consumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_Controller = controller;
        MenuUI.IAPInitialized = true;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP initialization failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        FindObjectOfType<MenuUI>().buyAppCallback(Key(e.purchasedProduct), e.purchasedProduct.receipt, true);
        // Complete tells the store the purchase is finished.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase failed: " + reason);
        // A null product still reports the failure, with an empty key.
        FindObjectOfType<MenuUI>().buyAppCallback(product == null ? string.Empty : Key(product), string.Empty, false);
    }

    private static string Key(Product product)
    {
        string id = product.definition.id;
        // Keeps the text after the last dot, so an id ending in ".crystalsx3" gives "crystalsx3";
        // an id with no dot is returned whole, since LastIndexOf gives -1.
        return id.Substring(id.LastIndexOf('.') + 1);
    }
}
