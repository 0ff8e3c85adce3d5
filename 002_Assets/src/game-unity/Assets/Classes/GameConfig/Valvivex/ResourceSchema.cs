/*
 * Three config records, each read and written field by field through ProtoInput and ProtoOutput. A
 * Resource pairs a ResourceType with an amount. A ResourceConfig maps a ResourceType to its icon
 * and blurred icon names. ResourcesConfig holds an array of ResourceConfig as one repeated field.
 * Enums are written as unsigned integers and cast back on read, and any key a reader does not
 * handle is skipped.
 */
using System.ComponentModel;
using JsonFx.Json;
using valvivex;

namespace pelvotro.pangolin.config
{
    public class Resource : ValvivexItem
    {
        public ResourceType type;
        public int amount;
        public Resource()
          :
          base()
        {
        }

        public Resource(ValvivexRoot root)
          :
          base(root)
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 2:
                    // The raw unsigned value is cast to the enum, and a number with no named
                    // ResourceType member still becomes an enum value without error.
                    this.type = (ResourceType)_input.ReadUint();
                    break;
                case 3:
                    this.amount = _input.ReadInt();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        public override void Write(ProtoOutput _output)
        {
            // Both fields are written unconditionally, so a zero amount is still present in the
            // output.
            _output.Write(2U, (uint)this.type);
            _output.Write(3U, this.amount);
        }
    }

    public class ResourceConfig : ValvivexItem
    {
        [DefaultValue(ResourceType.NA)]
        public ResourceType resource = ResourceType.NA;
        [DefaultValue("")]
        public string icon = string.Empty;
        [DefaultValue("")]
        public string blurredIcon = string.Empty;
        public ResourceConfig()
          :
          base()
        {
        }

        public ResourceConfig(ValvivexRoot root)
          :
          base(root)
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.resource = (ResourceType)_input.ReadUint();
                    break;
                case 2:
                    this.icon = _input.ReadString();
                    break;
                case 3:
                    this.blurredIcon = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        public override void Write(ProtoOutput _output)
        {
            // Each field equal to its initializer is left out. On read, the missing key leaves
            // that initializer in place: for example, an empty icon stays string.Empty and an
            // unset resource stays ResourceType.NA.
            if (this.resource != ResourceType.NA)
                _output.Write(1U, (uint)this.resource);
            if (!string.IsNullOrEmpty(this.icon))
                _output.Write(2U, this.icon);
            if (string.IsNullOrEmpty(this.blurredIcon))
                return;
            _output.Write(3U, this.blurredIcon);
        }
    }

    public class ResourcesConfig : ValvivexItem
    {
        public ResourceConfig[] resources = new ResourceConfig[0];
        public ResourcesConfig()
          :
          base()
        {
        }

        public ResourcesConfig(ValvivexRoot root)
          :
          base(root)
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    // The decoded items replace the whole array rather than being appended to it.
                    this.resources = (ResourceConfig[])_input.ReadObjects(typeof(ResourceConfig));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        public override void Write(ProtoOutput _output)
        {
            // A null array writes nothing, and a reader then keeps the empty-array initializer
            // instead of null.
            if (this.resources == null)
                return;
            _output.Write(1U, (ProtoItem[])this.resources);
        }
    }
}
