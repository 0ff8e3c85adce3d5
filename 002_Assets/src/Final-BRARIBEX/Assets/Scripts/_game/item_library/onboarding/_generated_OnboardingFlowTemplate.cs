/*
 * Describes one onboarding flow: an ordered list of tutorial phase ids, plus stat conditions and
 * requirements, read from and written to a keyed stream. The tutorialPhases property turns the
 * stored ids into TutorialPhaseTemplate objects through GameConfig the first time it is read.
 */
using System;

using valvivex;

using JsonFx.Json;

namespace pelvotro.pangolin.config
{
    public class OnboardingFlowTemplate : ValvivexItem
    {

      public String id = string.Empty;
      
      private TutorialPhaseTemplate[] _tutorialPhases;
      [JsonIgnore]
      public TutorialPhaseTemplate[] tutorialPhases 
      {
        get
        {
          // The list is resolved only while the cache is null. After that, editing
          // tutorialPhases_id directly leaves the returned array unchanged; the setter updates
          // both the ids and the cache.
          if (_tutorialPhases==null)
          {
            _tutorialPhases = GetDb<GameConfig>().GetTutorialPhasesList(tutorialPhases_id);
          }
          return _tutorialPhases;
        }
        set { 
          // Rebuilds the id list from each phase's id through _GetListIds.
          tutorialPhases_id = _GetListIds(value, delegate(TutorialPhaseTemplate o) { return o.id; });
          _tutorialPhases = value;
        }        
      }
      public String[] tutorialPhases_id = new String[0];
      public StatCondition[] conditions = new StatCondition[0];
      public Requirement[] requirements = new Requirement[0];


      public OnboardingFlowTemplate() : base()
      {
      }

      public OnboardingFlowTemplate(valvivex.ValvivexRoot root) : base(root)
      {
      }

      protected override void ReadKey(Int32 _key, valvivex.ProtoInput _input)
      {
        switch (_key) {
          case 1:
            id = _input.ReadString();
            break;
          case 2:
            tutorialPhases_id = _input.ReadStrings();
            break;
          case 3:
            conditions = (StatCondition[])_input.ReadObjects(typeof(StatCondition));
            break;
          case 4:
            // Requirements pass Requirement.ReadAndCreate to ReadObjects, while conditions are
            // created from the type alone.
            requirements = (Requirement[])_input.ReadObjects(typeof(Requirement), Requirement.ReadAndCreate);
            break;
          default:
            _input.Skip();
            break;
        }
      }

      public override void Write(valvivex.ProtoOutput _output)
      {
        _output.Write(1U, id);
        // tutorialPhases_id is written with no null or empty check, unlike the optional fields in
        // the other records.
        _output.Write(2U, tutorialPhases_id);
        if (conditions != null) _output.Write(3U, (ProtoItem[])conditions);
        if (requirements != null) _output.Write(4U, (ProtoItem[])requirements);
      }
    }

}
