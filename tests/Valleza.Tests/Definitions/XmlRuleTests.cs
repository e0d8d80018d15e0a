/*
 * Checks the XML helpers that the definitions read and write with: attributes that are missing or
 * unreadable fall back to defaults, and what Save writes, Load reads back.
 */
using System.Xml;
using Xunit;

namespace Valleza.Tests.Definitions
{
	public class XmlRuleTests
	{
		private static XmlElement Element (string xml)
		{
			XmlDocument doc = new XmlDocument ();
			doc.LoadXml (xml);
			return doc.DocumentElement;
		}

		[Fact]
		public void Attributes_that_are_missing_or_unreadable_give_the_default ()
		{
			// "oops" is not a number, so XP falls to 0, and the missing WinLoot to an empty
			// string.
			FPlayerLevelInfo info = FPlayerLevelInfo.CreateFromXml (Element ("<PlayerLevel XP='oops'/>"));
			Assert.Equal (0, info.XP);
			Assert.Equal (string.Empty, info.WinLoot);

			XmlElement root = Element ("<Info Amount='3'/>");
			FConsumableInfo consumable = new FConsumableInfo ();
			consumable.FreeAmount = 7;
			// Load sets only what the element holds: Amount comes from the attribute, while
			// FreeAmount keeps its 7.
			consumable.Load (root);
			Assert.Equal (3, consumable.Amount);
			Assert.Equal (7, consumable.FreeAmount);
			Assert.Null (root.GetAttrib ("Missing"));
			Assert.Equal (1.5f, Element ("<A Value='1.5'/>").GetAttrib ("Value", 0f));
		}

		[Fact]
		public void What_is_saved_as_attributes_and_children_reads_back ()
		{
			XmlElement root = Element ("<Root/>");
			FConsumableInfo saved = new FConsumableInfo ();
			saved.Amount = 4;
			saved.FreeAmount = 2;
			saved.Save (root);
			root.AddChild ("Gold", 120);
			FConsumableInfo loaded = new FConsumableInfo ();
			loaded.Load (root);
			Assert.Equal (4, loaded.Amount);
			Assert.Equal (2, loaded.FreeAmount);
			Assert.Equal (120, root.GetChildValue ("Gold", 0));
			// A missing child gives the default that was passed in.
			Assert.Equal (-1, root.GetChildValue ("Level", -1));
		}
	}
}
