// Stand-in for the billing service (UnityEngine.Purchasing): the store's catalogue of products, and
// purchases that always answer unpaid. Only a test's own call to PayNextPurchase makes one paid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class ProductMetadata
	{
		public ProductMetadata(string description) { localizedDescription = description; }
		public string localizedDescription { get; }
	}

	public class Product
	{
		public Product(string id, string description) { this.id = id; metadata = new ProductMetadata(description); }
		public string id { get; }
		public ProductMetadata metadata { get; }
	}

	public static class Store
	{
		private static readonly Dictionary<string, Product> _catalogue = new Dictionary<string, Product>();
		private static bool _payNext;

		/// <summary>The store console's entry for a product.</summary>
		public static void AddProduct(string id, string description) => _catalogue[id] = new Product(id, description);

		public static Product GetProduct(string id) => _catalogue.TryGetValue(id, out var p) ? p : null;

		/// <summary>Answers whether the product was paid: never, unless a test asked for it.</summary>
		public static void Purchase(string id, Action<Product, bool> done)
		{
			bool paid = _payNext && _catalogue.ContainsKey(id);
			_payNext = false;
			done(GetProduct(id), paid);
		}

		public static void PayNextPurchase() => _payNext = true;
	}
}
