/*
 * Defines a player buff as a set of integer percentage bonuses, a duration, a race limit, an
 * add-to-existing flag and an optional Tag. The integer fields use the ReadIntZ/WriteZ pair and
 * the Id uses plain strings. The Tag is stored as Tag_id and resolved through GameConfig's
 * GetTagById when accessed. Write emits Id under key 1 and leaves out every other field still at
 * its default.
 */
using System;
using System.ComponentModel;

using valvivex;
using pelvotro.sharedlang;

using JsonFx.Json;

namespace pelvotro.pangolin.config
{
    public class PlayerBuffTemplate : ValvivexItem
    {

      public String Id = string.Empty;
      /// <summary>
      /// Each int field here defaults to 0 and is written only when non-zero, so reading a stream
      /// without its key leaves 0.
      /// </summary>
      [DefaultValueAttribute(0)]
      public int KeyRechargeRateBonusPercent;
      [DefaultValueAttribute(0)]
      public int EndOfRaceSoftCurrency1BonusPercent;
      [DefaultValueAttribute(0)]
      public int DurationSeconds;
      [DefaultValueAttribute(0)]
      public int EndOfRacePremiumBonusPercent;
      [DefaultValueAttribute(0)]
      public int EndOfRaceXPBonusPercent;
      [DefaultValueAttribute(0)]
      public int JobRechargeRateBonusPercent;
      /// <summary>
      /// Written only when true.
      /// </summary>
      [DefaultValueAttribute(false)]
      public bool AddToExistingBuff;
      
      /// <summary>
      /// Cache for Tag. The getter calls GetTagById(Tag_id) when _IsPropertyDirty returns true for
      /// the cache and Tag_id, and the setter stores value.id, or an empty string for null,
      /// alongside the cached object.
      /// </summary>
      private Tag _Tag;
      [JsonIgnore]
      public Tag Tag 
      {
        get
        {
          if(_IsPropertyDirty(_Tag, Tag_id))
          { 
            _Tag = GetDb<GameConfig>().GetTagById(Tag_id);
          }
          return _Tag;
        }
        set { 
          Tag_id = ((value != null) ? value.id : string.Empty); 
          _Tag = value;
        }
        }
      [DefaultValueAttribute("")]
      public String Tag_id = string.Empty;
      [DefaultValueAttribute(0)]
      public int PermanentCashBonusPercent;
      [DefaultValueAttribute(0)]
      public int RaceAmountLimit;


      public PlayerBuffTemplate() : base()
      {
      }

      public PlayerBuffTemplate(valvivex.ValvivexRoot root) : base(root)
      {
      }

      /// <summary>
      /// Each integer key uses ReadIntZ, matching the WriteZ calls in Write; the read and write
      /// calls for a key must stay that pair. Keys without a case go to Skip.
      /// </summary>
      protected override void ReadKey(Int32 _key, valvivex.ProtoInput _input)
      {
        switch (_key) {
          case 1:
            Id = _input.ReadString();
            break;
          case 2:
            KeyRechargeRateBonusPercent = _input.ReadIntZ();
            break;
          case 3:
            EndOfRaceSoftCurrency1BonusPercent = _input.ReadIntZ();
            break;
          case 4:
            DurationSeconds = _input.ReadIntZ();
            break;
          case 5:
            EndOfRacePremiumBonusPercent = _input.ReadIntZ();
            break;
          case 6:
            EndOfRaceXPBonusPercent = _input.ReadIntZ();
            break;
          case 7:
            JobRechargeRateBonusPercent = _input.ReadIntZ();
            break;
          case 8:
            AddToExistingBuff = _input.ReadBool();
            break;
          case 9:
            Tag_id = _input.ReadString();
            break;
          case 10:
            PermanentCashBonusPercent = _input.ReadIntZ();
            break;
          case 11:
            RaceAmountLimit = _input.ReadIntZ();
            break;
          default:
            _input.Skip();
            break;
        }
      }

      /// <summary>
      /// Id is written even when it is empty, so key 1 is present in every record this method
      /// writes.
      /// </summary>
      public override void Write(valvivex.ProtoOutput _output)
      {
        _output.Write(1U, Id);
        if (!(KeyRechargeRateBonusPercent == (default(int)))) _output.WriteZ(2U, KeyRechargeRateBonusPercent);
        if (!(EndOfRaceSoftCurrency1BonusPercent == (default(int)))) _output.WriteZ(3U, EndOfRaceSoftCurrency1BonusPercent);
        if (!(DurationSeconds == (default(int)))) _output.WriteZ(4U, DurationSeconds);
        if (!(EndOfRacePremiumBonusPercent == (default(int)))) _output.WriteZ(5U, EndOfRacePremiumBonusPercent);
        if (!(EndOfRaceXPBonusPercent == (default(int)))) _output.WriteZ(6U, EndOfRaceXPBonusPercent);
        if (!(JobRechargeRateBonusPercent == (default(int)))) _output.WriteZ(7U, JobRechargeRateBonusPercent);
        if (AddToExistingBuff) _output.Write(8U, AddToExistingBuff);
        if (!String.IsNullOrEmpty(Tag_id)) _output.Write(9U, Tag_id);
        if (!(PermanentCashBonusPercent == (default(int)))) _output.WriteZ(10U, PermanentCashBonusPercent);
        if (!(RaceAmountLimit == (default(int)))) _output.WriteZ(11U, RaceAmountLimit);
      }
    }

}
