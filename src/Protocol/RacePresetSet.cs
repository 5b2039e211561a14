/*
 * Holds three optional preset names in fields 1 to 3, each with a Has check, and a list of
 * RacePreset entries in field 4. The builder sets each name, reads the list's count and entries
 * through Msg, and can replace the entry at index i or append a new one.
 */
using System.Collections.Generic;

public sealed class RacePresetSet : PBMessage<RacePresetSet, RacePresetSet.Builder>
{
	[PBField(1)] public string RacePresetNormal1Name => Get<string>();
	public bool HasRacePresetNormal1Name => Has();
	[PBField(2)] public string RacePresetNormal2Name => Get<string>();
	public bool HasRacePresetNormal2Name => Has();
	[PBField(3)] public string RacePresetNormal3Name => Get<string>();
	public bool HasRacePresetNormal3Name => Has();
	[PBField(4)] public IList<RacePreset> RacePresetList => Get<IList<RacePreset>>();
	public int RacePresetCount => RacePresetList.Count;
	public RacePreset GetRacePreset(int i) => RacePresetList[i];

	public sealed class Builder : PBBuilder<RacePresetSet, Builder>
	{
		public Builder SetRacePresetNormal1Name(string v) => Set(v);
		public Builder SetRacePresetNormal2Name(string v) => Set(v);
		public Builder SetRacePresetNormal3Name(string v) => Set(v);
		/// <summary>
		/// These builder members mirror the message's RacePresetCount and GetRacePreset; an index
		/// outside 0 to count - 1 goes straight to the list indexer.
		/// </summary>
		public int RacePresetCount => Msg.RacePresetList.Count;
		public RacePreset GetRacePreset(int i) => Msg.RacePresetList[i];
		/// <summary>
		/// SetRacePreset takes an index i and AddRacePreset takes none; both accept a message or a
		/// builder, which they build first.
		/// </summary>
		public Builder SetRacePreset(int i, RacePreset v) => SetAt(i, v);
		public Builder SetRacePreset(int i, RacePreset.Builder v) => SetAt(i, v.Build());
		public Builder AddRacePreset(RacePreset v) => Add(v);
		public Builder AddRacePreset(RacePreset.Builder v) => Add(v.Build());
	}
}
