/*
 * Checks the XML layer: loading the shipped buildings and cities files into entities, and
 * rejecting malformed input. It also round-trips buildings, tasks and conditions through their
 * ToObject and ToXml converters, and formats and parses vectors under a comma-decimal culture.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Brineria.Game;
using Brineria.Game.Loading;
using Brineria.Game.Xml;
using Xunit;

namespace Brineria.Tests.Game
{
	public class XmlLoadingTests
	{
		/// <summary>
		/// Reads a shipped file from Resources/Xml under the data folder that SettingsTests finds.
		/// </summary>
		static string ShippedXml(string name)
		{
			return File.ReadAllText(Path.Combine(SettingsTests.DataFolder(), "Resources", "Xml", name));
		}

		[Fact]
		public void ShippedBuildingsAndCitiesBecomeEntities()
		{
			using (var xml = new XmlLoading())
			{
				xml.LoadConstructions(ShippedXml("buildings.xml"));
				xml.LoadCities(ShippedXml("cities.xml"));

				// Only the first two entries are pinned, so adding buildings to the shipped file
				// does not break this check.
				Assert.Equal(new[] { 1001, 1002 }, xml.constructions.Select(b => b.ID).Take(2));
				Assert.Equal(new[] { "Town Hall", "Sawmill" }, xml.constructions.Select(b => b.Name).Take(2));
				Assert.Equal(1, xml.citiEntities[0].ID);
			}
		}

		[Fact]
		public void BrokenXmlIsRefusedAndLeavesTheListUnset()
		{
			using (var xml = new XmlLoading())
			{
				// The Building element is never closed, so parsing throws and the constructions
				// list stays null rather than partly filled.
				Assert.Throws<XmlException>(() => xml.LoadConstructions("<Buildings><Building id=\"1001\"></Buildings>"));
				Assert.Null(xml.constructions);
			}
		}

		[Fact]
		public void BuildingWrittenBackWithoutItsDropsIsReadAgain()
		{
			var building = BuildingXml.Default.ToObject(XElement.Parse(
				"<Building id=\"1002\" name=\"Sawmill\" buildZoneX=\"2\" buildZoneY=\"2\" tags=\"\" cidrop=\"0,10001,100\" spawn_cars=\"1\" />"));

			// Written back and read again, the building keeps its ID, name and size, but its
			// cidrop value does not survive, so Drop comes back empty.
			var copy = BuildingXml.Default.ToObject(BuildingXml.Default.ToXml(building));

			Assert.Equal(1002, copy.ID);
			Assert.Equal("Sawmill", copy.Name);
			Assert.Equal(2, copy.SizeX);
			Assert.Empty(copy.Drop);
		}

		[Fact]
		public void NightJobTaskCountsNightJobsAndIsWrittenBackWithItsCode()
		{
			var objective = AdvanceableXml.Default.ToObject(XElement.Parse("<Task entity=\"53\" objectid=\"7\" />"));

			// A completed night job of job 7 advances the objective by one, and writing back
			// restores entity code 53.
			Assert.Equal(1, objective.Advance(JobAdvanceData.CompleteNight(GameEntity.Job(7)), null));
			Assert.Equal(53, (int)AdvanceableXml.Default.ToXml(objective).Attribute("entity"));
		}

		[Fact]
		public void CityConditionIsWrittenBackWithItsCodeAndCity()
		{
			var condition = GameConditionEntityXml.Default.ToObject(XElement.Parse("<Condition entity=\"13\" objectid=\"3\" />"));
			var xml = GameConditionEntityXml.Default.ToXml(condition);

			Assert.Equal(13, (int)xml.Attribute("entity"));
			Assert.Equal(3, (int)xml.Attribute("objectid"));
		}

		[Fact]
		public void ProfLevelConditionIsWrittenBackWithItsProfLevelAndTags()
		{
			var condition = GameConditionEntityXml.Default.ToObject(XElement.Parse("<Condition entity=\"14\" objectid=\"5\" value=\"2\" tags=\"gold river\" />"));
			var xml = GameConditionEntityXml.Default.ToXml(condition);

			Assert.Equal(14, (int)xml.Attribute("entity"));
			Assert.Equal(5, (int)xml.Attribute("objectid"));
			Assert.Equal(2, (int)xml.Attribute("value"));
			Assert.Equal("gold river", (string)xml.Attribute("tags"));
		}

		[Fact]
		public void TaskExtraValueIsWrittenBack()
		{
			foreach (var code in new[] { 14, 31, 61 })
			{
				var objective = AdvanceableXml.Default.ToObject(XElement.Parse("<Task entity=\"" + code + "\" objectid=\"4\" value=\"3\" />"));

				// Casting to int? turns a missing attribute into null, so the assertion fails
				// instead of throwing.
				Assert.Equal(3, (int?)AdvanceableXml.Default.ToXml(objective).Attribute("value"));
			}
		}

		[Fact]
		public void VectorTextUsesADecimalPointUnderACommaCulture()
		{
			var culture = CultureInfo.CurrentCulture;
			// Under de-DE the decimal separator is a comma, yet the output keeps decimal points,
			// and commas still separate the three parts.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Assert.Equal("1.5,2,-0.25", XmlFormat.ToString3(new UnityEngine.Vector3(1.5f, 2f, -0.25f)));
				Assert.Equal(new UnityEngine.Vector3(1.5f, 2f, -0.25f), XmlFormat.ToVector3("1.5;2;-0.25", ";"));
			}
			finally
			{
				// Restored in finally so a failing assertion does not leave later tests on this
				// thread in de-DE.
				CultureInfo.CurrentCulture = culture;
			}
		}
	}
}
