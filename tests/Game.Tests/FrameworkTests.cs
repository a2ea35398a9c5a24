/*
 * Tests framework services apart from the game: typed JSON reads and writes of value objects,
 * including nested objects and lists, and refusal of bad JSON; localization with placeholders and
 * ids that are missing; lists and keyed dictionaries read from the resource data cache; and
 * analytics calls passed to whatever implementation is registered.
 */
using System.Collections.Generic;
using pumpkin.analytics;
using pumpkin.core.net;
using pumpkin.core.serialization.json;
using pumpkin.core.text;
using pumpkin.core.utils;
using Xunit;

public class FrameworkTests : GameTest
{
	public class PartVO : ValueObject
	{
		public string label;
		public float weight;
	}

	public class ThingVO : ValueObject
	{
		public int count;
		public bool enabled;
		public List<string> tags;
		public PartVO part;
		public List<PartVO> parts;
	}

	[Fact]
	public void ValueObjectsReadAndWriteTypedJson()
	{
		ThingVO thing = ValueObject.fromJson<ThingVO>(
			"{\"count\": \"12\", \"enabled\": true, \"tags\": [\"a\", \"b\"], \"part\": {\"label\": \"arm\", \"weight\": 1.5}, \"parts\": [{\"label\": \"leg\"}]}");

		// The count is given as the string "12" but reads into the int field.
		Assert.Equal(12, thing.count);
		Assert.True(thing.enabled);
		Assert.Equal(new[] { "a", "b" }, thing.tags);
		Assert.Equal("arm", thing.part.label);
		Assert.Equal(1.5f, thing.part.weight);
		Assert.Equal("leg", thing.parts[0].label);

		// A round trip through toJson keeps the nested part and the list of parts.
		ThingVO copy = ValueObject.fromJson<ThingVO>(thing.toJson());
		Assert.Equal(12, copy.count);
		Assert.Equal("arm", copy.part.label);
		Assert.Equal("leg", copy.parts[0].label);
	}

	[Fact]
	public void BadJsonIsRefused()
	{
		// Passing true makes decode throw on bad JSON.
		Assert.Throws<JSONParserException>(() => JSON.decode("{\"count\": ", true));
		ThingVO fallback = new ThingVO();
		// With bad JSON, fromJson returns the fallback instance itself, not a copy.
		Assert.Same(fallback, ValueObject.fromJson<ThingVO>("[1,", fallback));
	}

	[Fact]
	public void LocalizationFormatsValuesAndShowsAMissingId()
	{
		Localization.resetDefaults();
		Localization.setLocal("en");

		Assert.Equal("Bob joins the line!", Localization.t("ID_HUD_KILLMSG_1", Localization.Hash("NAME", "Bob")));
		// An id with no translation is returned as is.
		Assert.Equal("ID_NOT_THERE", Localization.t("ID_NOT_THERE"));
	}

	[Fact]
	public void ManifestDataCacheReadsListsAndDictionariesFromResources()
	{
		List<LevelUpVO> levels = ManifestJsonDataCache.getManifestResourceList<LevelUpVO>("levelData/LevelUp_all.json");
		// The dictionary is keyed by each entry's displayName, so it has one entry per list entry
		// only if the names are unique.
		Dictionary<string, LevelUpVO> byName = ManifestJsonDataCache.getManifestResourceDict<LevelUpVO>("levelData/LevelUp_all.json", "displayName");

		Assert.Equal(levels.Count, byName.Count);
		Assert.Equal(levels[1].levelId, byName[levels[1].displayName].levelId);
		// A resource that does not exist gives null rather than an empty list.
		Assert.Null(ManifestJsonDataCache.getManifestResourceList<LevelUpVO>("levelData/none.json"));
	}

	class RecordingAnalytics : IAnalyticsImplementation
	{
		public List<string> tracked = new List<string>();
		public void track(string trackId, Dictionary<string, object> data) { tracked.Add(trackId + ":" + data["level"]); }
	}

	[Fact]
	public void AnalyticsTrackReachesTheRegisteredImplementation()
	{
		RecordingAnalytics recorder = new RecordingAnalytics();
		Analytics.implementation = recorder;
		try
		{
			Analytics.track("levelStart", Localization.Hash("level", 3));
		}
		finally
		{
			// The implementation is static and shared, so it is cleared even if track throws.
			Analytics.implementation = null;
		}
		Assert.Equal(new[] { "levelStart:3" }, recorder.tracked);
	}
}
