/*
 * Registers the unlock_all_chapters store product and switches the game between its full and demo
 * states from what the store reports. Awake puts the game in the full state and starts store
 * initialization. OnInitialized keeps that state if the product has a receipt, and otherwise
 * switches to demo and shows the unlock button and asset loader. ConfirmPurchase and the restore
 * callback move a demo game back to full, while FailedPurchase sends it to demo.
 */
using UnityEngine;
using UnityEngine.Purchasing;
 
// Deriving the class from IStoreListener enables it to receive messages from Unity Purchasing.
public class Purchasing : MonoBehaviour, IStoreListener
{
  public GameObject goUnlockButton;
  public GameObject goAssetLoader;

	// Unity IAP objects 
	protected IStoreController storeController;
	/// <summary>
	/// Both stay null until OnInitialized runs; RestorePurchases reads extensionProvider.
	/// </summary>
	protected IExtensionProvider extensionProvider;

	void Awake() {
		goAssetLoader.SetActive(false);

		// The full state is applied before the store answers, so the screen starts unlocked and is
		// reverted to demo only if OnInitialized finds no receipt.
		GameManager.s_Instance.CurrentBuild = GameManager.enumBuildType.DEFAULT;
		goUnlockButton.SetActive(false);

    GameManager.s_Instance.SetCurrentLevel(GameManager.s_Instance.goStages[10]);
  	SelectionManager.instance.OpenUI(SelectionManager.instance.goSelectionPanel);
		SelectionManager.instance.goSteamPanel.SetActive(false);
		SelectionManager.instance.goSteamPanel.GetComponent<CanvasGroup>().alpha = 0.0f;
  	GameManager.s_Instance.UpdateLatestChapter(2);
  	GameManager.s_Instance.UpdateLatestStage(1);
  	SelectionManager.instance.goUnlocker.SetActive(false);
		SelectionManager.instance.UpdateSelectionScreen(2);
		SelectionManager.instance.goPrevArrow.SetActive(true);
		GameManager.s_Instance.UpdateStageButtons();

    ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
    // Registered as non-consumable, so the store keeps a receipt that OnInitialized can check on
    // later launches.
    builder.AddProduct("unlock_all_chapters", ProductType.NonConsumable);
        
        // Initialize Unity Purchasing
		UnityPurchasing.Initialize (this, builder);
	}
 
  // Called when Unity IAP is ready to make purchases.
	public void OnInitialized (IStoreController controller, IExtensionProvider extensions) {
		Debug.Log ("PURCHASING: OnInitialized: PASS");
		// Purchasing has succeeded initializing. Collect our Purchasing references.
		// Overall Purchasing system, configured with products for this application.
        storeController = controller;
        // Store specific subsystem, for accessing device-specific store features.
		extensionProvider = extensions;
		Product product = controller.products.WithID ("unlock_all_chapters");
		
		// A receipt means the product is owned; the asset loader is hidden only if it is showing.
		if(product.hasReceipt) {
      GameManager.s_Instance.CurrentBuild = GameManager.enumBuildType.DEFAULT;
      goUnlockButton.SetActive(false);
      SelectionManager.instance.goUnlocker.SetActive(false);
      if(goAssetLoader.activeSelf) {
      	goAssetLoader.SetActive(false);
      }
		} else {
      goUnlockButton.SetActive(true);
      GameManager.s_Instance.CurrentBuild = GameManager.enumBuildType.DEMO;
      SelectionManager.instance.goUnlocker.SetActive(true);
      goAssetLoader.SetActive(true);
		}
    
	}
 
    // Called when Unity IAP encounters an unrecoverable initialization error.
    public void OnInitializeFailed (InitializationFailureReason error) {
    	// Only logs; the game keeps the full state set in Awake.
    	Debug.Log("PURCHASING: OnInitializeFailed InitializationFailureReason:" + error);
	}
	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e) {
	   // Reports every purchase as complete without changing game state; unlocking is done in
	   // ConfirmPurchase.
	   return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed (Product item, PurchaseFailureReason r) {

	}
	public void ConfirmPurchase(Product product) {
		// Acts only in the demo state, so a second call after unlocking changes nothing.
		if(GameManager.s_Instance.CurrentBuild == GameManager.enumBuildType.DEMO) {
      if(goAssetLoader.activeSelf) {
      	goAssetLoader.SetActive(false);
      }
      GameManager.s_Instance.CurrentBuild = GameManager.enumBuildType.DEFAULT;

      goUnlockButton.SetActive(false);

      // Set default level			
      if(GameManager.s_Instance.GetUnlockable() > 0) {
        GameManager.s_Instance.SetCurrentLevel(GameManager.s_Instance.goStages[10]);
      	SelectionManager.instance.OpenUI(SelectionManager.instance.goSelectionPanel);
	    	SelectionManager.instance.goSteamPanel.SetActive(false);
  			SelectionManager.instance.goSteamPanel.GetComponent<CanvasGroup>().alpha = 0.0f;
	    	GameManager.s_Instance.UpdateLatestChapter(2);
	    	GameManager.s_Instance.UpdateLatestStage(1);
      }
      SelectionManager.instance.goUnlocker.SetActive(false);
      SelectionManager.instance.UpdateSelectionScreen(2);
      SelectionManager.instance.goPrevArrow.SetActive(true);
      GameManager.s_Instance.UpdateStageButtons();
    }
	}

	public void FailedPurchase(Product product, PurchaseFailureReason reason) {
		// Compares against the enum member whose value is zero; any other state is left unchanged.
		if(GameManager.s_Instance.CurrentBuild == 0) {
      GameManager.s_Instance.CurrentBuild = GameManager.enumBuildType.DEMO;
      goUnlockButton.SetActive(true);
      if(!goAssetLoader.activeSelf) {
      	goAssetLoader.SetActive(true);
      }
    }
	}

  public void RestorePurchases() {
    // Uses the Apple store extension, so OnInitialized must have stored extensionProvider first.
    extensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(OnTransactionsRestored);
  }

  private void OnTransactionsRestored(bool success) {
    Debug.Log("Transactions restored " + success.ToString());
    if(storeController != null) {
    	Debug.Log("Restore Products");
    	Product product = storeController.products.WithID ("unlock_all_chapters");
   	 	// The success flag is only logged. A product no longer available to purchase is treated as
   	 	// owned, and a demo game is unlocked with the same steps as ConfirmPurchase, though the
   	 	// steam panel is hidden before the selection panel opens.
   	 	if(!product.availableToPurchase) {
	      if(GameManager.s_Instance.CurrentBuild == GameManager.enumBuildType.DEMO) {
	        GameManager.s_Instance.CurrentBuild = GameManager.enumBuildType.DEFAULT;
	        goUnlockButton.SetActive(false);
	        if(goAssetLoader.activeSelf) {
	          	goAssetLoader.SetActive(false);
		      }
	        // Set default level			
	        if(GameManager.s_Instance.GetUnlockable() > 0) {
	        	GameManager.s_Instance.SetCurrentLevel(GameManager.s_Instance.goStages[10]);
	      		SelectionManager.instance.goSteamPanel.SetActive(false);
				  	SelectionManager.instance.goSteamPanel.GetComponent<CanvasGroup>().alpha = 0.0f;
	        	SelectionManager.instance.OpenUI(SelectionManager.instance.goSelectionPanel);
	        	GameManager.s_Instance.UpdateLatestChapter(2);
	    			GameManager.s_Instance.UpdateLatestStage(1);
	        }
	        SelectionManager.instance.goUnlocker.SetActive(false);
	        SelectionManager.instance.UpdateSelectionScreen(2);
	        SelectionManager.instance.goPrevArrow.SetActive(true);
	        GameManager.s_Instance.UpdateStageButtons();
	      }
   	 	}
     }
  }
}
