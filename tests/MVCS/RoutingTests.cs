/*
 * Checks three pieces of the routing layer: the path tokenizer's split of a path into segments,
 * the case-sensitive and case-insensitive comparers of route part keys, and the template parser
 * and matcher for a segment that mixes a literal with a required and an optional parameter.
 */
using Brineria.MVCS;
using Brineria.MVCS.Routing;
using Xunit;

namespace Brineria.Tests.MVCS
{
	public class RoutingTests
	{
		[Fact]
		public void PathSplitsIntoPartsUpToTheQuery()
		{
			// The test expects only two parts: nothing before the first slash, nothing after the
			// trailing slash and nothing from the query on.
			var tokenizer = new PathTokenizer("/city/buildings/?id=4");
			Assert.Equal(2, tokenizer.Count);
			Assert.Equal("city", tokenizer[0].ToString());
			Assert.Equal("buildings", tokenizer[1].ToString());
			var parts = new System.Collections.Generic.List<string>();
			foreach (var part in tokenizer)
				parts.Add(part.ToString());
			Assert.Equal(new[] { "city", "buildings" }, parts);
		}

		[Fact]
		public void PartsCompareWithOrWithoutCase()
		{
			var upper = new RoutePartKey("City", 0, 4, RoutePartKey.GetLowKey("City", 0, 4));
			var lower = new RoutePartKey("city", 0, 4, RoutePartKey.GetLowKey("city", 0, 4));
			Assert.True(RoutePartKey.Equality.NotSensitive.Equals(upper, lower));
			Assert.False(RoutePartKey.Equality.Sensitive.Equals(upper, lower));
			// Sensitive also compares plain strings, which here differ only in their last
			// character.
			Assert.False(RoutePartKey.Equality.Sensitive.Equals("City", "Cite"));
		}

		[Fact]
		public void MixedSegmentKeepsItsLiteralAndEveryParameter()
		{
			var template = Brineria.MVCS.Routing.Template.TemplateParser.Parse("files/{name}.{ext?}");
			var matcher = new Brineria.MVCS.Routing.Template.TemplateMatcher(template, null);

			// The second segment holds three parts: the name parameter, the '.' literal and the
			// ext parameter.
			Assert.Equal(3, template.segments[1].size);
			var values = new RouteValuesList();
			Assert.True(matcher.TryMatch("/files/report.pdf", values));
			Assert.Equal("report", values["name"].AsObject());
			Assert.Equal("pdf", values["ext"].AsObject());

			var bare = new RouteValuesList();
			// With no dot, the optional ext is left out of the values rather than set to an empty
			// one.
			Assert.True(matcher.TryMatch("/files/report", bare));
			Assert.Equal("report", bare["name"].AsObject());
			Assert.False(bare.Has("ext"));
		}
	}
}
