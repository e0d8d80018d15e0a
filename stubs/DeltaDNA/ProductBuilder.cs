// Stand-in for the DeltaDNA SDK's product list: keeps the currencies it is given.
using System.Collections.Generic;

namespace DeltaDNA
{
	public class ProductBuilder
	{
		public readonly List<object[]> RealCurrencies = new List<object[]> ();
		public readonly List<object[]> VirtualCurrencies = new List<object[]> ();

		public ProductBuilder AddRealCurrency (string currencyType, int currencyAmount)
		{
			RealCurrencies.Add (new object[] { currencyType, currencyAmount });
			return this;
		}

		public ProductBuilder AddVirtualCurrency (string currencyName, string currencyType, int currencyAmount)
		{
			VirtualCurrencies.Add (new object[] { currencyName, currencyType, currencyAmount });
			return this;
		}
	}
}
