/*
 * Holds store product details in a platform-neutral shape. Cast copies every field from the
 * Android product, and Bridge.GetProductById calls it only after checking that the product exists.
 */
namespace AlleTro
{
    public class ProductTemplate
    {
        public string SKU;
        public float price;
        public string title;
        public string description;
        public long priceAmountMicros;
        public string priceCurrencyCode;
        public string originalJson;

        /// <summary>
        /// Reads its argument's members directly, so passing null throws NullReferenceException.
        /// </summary>
        public static ProductTemplate Cast(GoogleProductTemplate androidProduct)
        {
            return new ProductTemplate
            {
                SKU = androidProduct.SKU,
                price = androidProduct.Price,
                title = androidProduct.Title,
                description = androidProduct.Description,
                priceAmountMicros = androidProduct.PriceAmountMicros,
                priceCurrencyCode = androidProduct.PriceCurrencyCode,
                originalJson = androidProduct.OriginalJson
            };
        }
    }
}
