/*
 * A config item pairing a duration with an environment name and a group name, read and written as
 * numbered keys. Fields left at their defaults are not written.
 */
using System;
using System.ComponentModel;
using valvivex;

namespace pelvotro.pangolin.config {
  public class EnvironmentDuration : ValvivexItem {
    
    [DefaultValue(typeof(TimeSpan), "00:00:00")]
    public TimeSpan value;
    
    [DefaultValue("")]
    public string environment = string.Empty;
    
    [DefaultValue("")]
    public string envGroup = string.Empty;
    
    public EnvironmentDuration() {
    }
    
    public EnvironmentDuration(ValvivexRoot root) : 
            base(root) {
    }
    
    protected override void ReadKey(int _key, ProtoInput _input) {
      switch (_key) {
        case 0x1:
          this.environment = _input.ReadString();
          break;
        case 0x2:
          this.envGroup = _input.ReadString();
          break;
        case 0x3:
          // Key 3 carries whole milliseconds.
          this.value = TimeSpan.FromMilliseconds(_input.ReadLong());
          break;
        default:
          // Unknown keys are skipped, so extra fields do not stop the read.
          _input.Skip();
          break;
      }
    }
    
    public override void Write(ProtoOutput _output) {
      if (!string.IsNullOrEmpty(this.environment)) {
        _output.Write(1, this.environment);
      }
      if (!string.IsNullOrEmpty(this.envGroup)) {
        _output.Write(2, this.envGroup);
      }
      if ((this.value != TimeSpan.Zero)) {
        // A zero duration is omitted and reads back as TimeSpan.Zero.
        _output.Write(3, this.value);
      }
    }
  }
}
