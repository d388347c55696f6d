// Stand-in for the Android Native plugin's Google Play billing (AndroidInAppPurchaseManager): sets up, lists the added products with a price, and answers every purchase unpaid.
using System;
using System.Collections.Generic;

public enum GooglePurchaseState
{
    Purchased,
    Canceled,
}

public class GooglePurchaseTemplate
{
    public string SKU;
    public GooglePurchaseState State;
}

public class GoogleProductTemplate
{
    public string SKU;
    public string LocalizedPrice;
    public string PriceCurrencyCode;
}

public class BillingResult
{
    public const int BILLING_RESPONSE_RESULT_OK = 0;
    public const int BILLING_RESPONSE_RESULT_ERROR = 6;

    public int Response;
    public string Message;
    public GooglePurchaseTemplate Purchase;

    public BillingResult(int response, string message, GooglePurchaseTemplate purchase)
    {
        Response = response;
        Message = message;
        Purchase = purchase;
    }

    public bool IsSuccess
    {
        get { return Response == BILLING_RESPONSE_RESULT_OK; }
    }
}

public class AndroidInventory
{
    private Dictionary<string, GoogleProductTemplate> _products = new Dictionary<string, GoogleProductTemplate>();

    // Owned are the products a test put in AndroidInAppPurchaseManager.TestOwned.
    public bool IsProductPurchased(string sku)
    {
        return AndroidInAppPurchaseManager.TestOwned.Contains(sku);
    }

    // Null until the product's details are retrieved.
    public GoogleProductTemplate GetProductDetails(string sku)
    {
        GoogleProductTemplate product;
        return _products.TryGetValue(sku, out product) ? product : null;
    }

    internal void AddProduct(GoogleProductTemplate product)
    {
        _products[product.SKU] = product;
    }
}

public class AndroidInAppPurchaseManager
{
    // Test switches: a purchase answers paid (and its product becomes owned) only while TestPaid is set;
    // only products a test adds to TestOwned are owned.
    public static bool TestPaid;
    public static List<string> TestOwned = new List<string>();

    // Every product's store price here.
    public const string Price = "$0.99";
    public const string Currency = "USD";

    public static event Action<BillingResult> ActionProductPurchased = delegate { };
    public static event Action<BillingResult> ActionProductConsumed = delegate { };
    public static event Action<BillingResult> ActionBillingSetupFinished = delegate { };
    public static event Action<BillingResult> ActionRetrieveProducsFinished = delegate { };

    private static AndroidInAppPurchaseManager _Client;

    private List<string> _productIds = new List<string>();
    private AndroidInventory _inventory = new AndroidInventory();

    public static AndroidInAppPurchaseManager Client
    {
        get
        {
            if (_Client == null)
                _Client = new AndroidInAppPurchaseManager();
            return _Client;
        }
    }

    public AndroidInventory Inventory
    {
        get { return _inventory; }
    }

    public void AddProduct(string sku)
    {
        if (!_productIds.Contains(sku))
            _productIds.Add(sku);
    }

    public void Connect()
    {
        ActionBillingSetupFinished(new BillingResult(BillingResult.BILLING_RESPONSE_RESULT_OK, "Setup successful", null));
    }

    public void RetrieveProducDetails()
    {
        foreach (string sku in _productIds)
        {
            GoogleProductTemplate product = new GoogleProductTemplate();
            product.SKU = sku;
            product.LocalizedPrice = Price;
            product.PriceCurrencyCode = Currency;
            _inventory.AddProduct(product);
        }
        ActionRetrieveProducsFinished(new BillingResult(BillingResult.BILLING_RESPONSE_RESULT_OK, _productIds.Count + " products", null));
    }

    public void Purchase(string sku)
    {
        GooglePurchaseTemplate purchase = new GooglePurchaseTemplate();
        purchase.SKU = sku;
        if (TestPaid)
        {
            if (!TestOwned.Contains(sku))
                TestOwned.Add(sku);
            UnityEngine.Debug.Log("Google Play billing: " + sku + " paid (test)");
            ActionProductPurchased(new BillingResult(BillingResult.BILLING_RESPONSE_RESULT_OK, "Purchase successful", purchase));
        }
        else
        {
            UnityEngine.Debug.Log("Google Play billing: " + sku + " not paid");
            ActionProductPurchased(new BillingResult(BillingResult.BILLING_RESPONSE_RESULT_ERROR, "Not paid", purchase));
        }
    }
}
