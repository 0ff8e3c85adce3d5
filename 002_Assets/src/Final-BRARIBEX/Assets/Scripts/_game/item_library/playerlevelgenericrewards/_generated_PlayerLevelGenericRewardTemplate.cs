/*
 * Holds a generic player-level reward as an icon string and a translated name stored by id. The
 * Name property resolves Name_id through the LangConfig database instead of GameConfig, and it
 * keeps the Translation cached until _IsPropertyDirty reports that it needs refreshing.
 */
using System;
using System.ComponentModel;

using valvivex;
using pelvotro.sharedlang;

using JsonFx.Json;

namespace pelvotro.pangolin.config
{
    public class PlayerLevelGenericRewardTemplate : ValvivexItem
    {

      [DefaultValueAttribute("")]
      public String Icon = string.Empty;
      
      private Translation _Name;
      [JsonIgnore]
      public Translation Name 
      {
        get
        {
          if(_IsPropertyDirty(_Name, Name_id))
          { 
            _Name = GetDb<LangConfig>().GetTranslationById(Name_id);
          }
          return _Name;
        }
        set { 
          Name_id = ((value != null) ? value.id : string.Empty); 
          _Name = value;
        }
        }
      [DefaultValueAttribute("")]
      public String Name_id = string.Empty;


      public PlayerLevelGenericRewardTemplate() : base()
      {
      }

      public PlayerLevelGenericRewardTemplate(valvivex.ValvivexRoot root) : base(root)
      {
      }

      protected override void ReadKey(Int32 _key, valvivex.ProtoInput _input)
      {
        switch (_key) {
          case 1:
            Icon = _input.ReadString();
            break;
          case 2:
            Name_id = _input.ReadString();
            break;
          default:
            _input.Skip();
            break;
        }
      }

      /// <summary>
      /// Both fields are optional and empty strings are omitted, so a reward with neither field
      /// writes no keys, and the reader's initializers restore empty strings.
      /// </summary>
      public override void Write(valvivex.ProtoOutput _output)
      {
        if (!String.IsNullOrEmpty(Icon)) _output.Write(1U, Icon);
        if (!String.IsNullOrEmpty(Name_id)) _output.Write(2U, Name_id);
      }
    }

}
