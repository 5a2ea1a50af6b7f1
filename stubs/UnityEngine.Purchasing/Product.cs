// Stand-in for the Unity IAP package's product data types: only the members the game calls
// (Garneto.PopupIAPScript reads product.definition.id, product.metadata.localizedPrice and
// isoCurrencyCode, and creates empty ProductDefinition/ProductMetadata before replacing them).
// The constructors with values are how the store side (IAPManager) fills them in.
namespace UnityEngine.Purchasing
{
    /// <summary>A store product: what it is (definition) and how the store presents it (metadata).</summary>
    public class Product
    {
        public Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
    }

    public class ProductDefinition
    {
        public ProductDefinition() : this(string.Empty) { }

        public ProductDefinition(string id)
        {
            this.id = id;
        }

        /// <summary>The product's store-independent identifier.</summary>
        public string id { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata() : this(0m, string.Empty) { }

        public ProductMetadata(decimal localizedPrice, string isoCurrencyCode)
        {
            this.localizedPrice = localizedPrice;
            this.isoCurrencyCode = isoCurrencyCode;
        }

        /// <summary>Price in the store's local currency.</summary>
        public decimal localizedPrice { get; }

        /// <summary>ISO 4217 code of that currency, e.g. "PHP".</summary>
        public string isoCurrencyCode { get; }
    }
}
