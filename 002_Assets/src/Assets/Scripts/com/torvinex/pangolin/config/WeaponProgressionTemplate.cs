/*
 * Names a weapon progression and holds its levels in order as an array of WeaponProgressionItem.
 * The id travels under key 1 and the levels travel as a nested object list under key 2.
 */
namespace pelvotro.pangolin.config
{
    using System;
    using valvivex;

    [Serializable]
    public class WeaponProgressionTemplate : ValvivexItem
    {
        public string id = string.Empty;
        /// <summary>
        /// Starts as an empty array, so the field is not null before any read. Key 2 replaces the
        /// whole array with what ReadObjects returns.
        /// </summary>
        public WeaponProgressionItem[] weaponLevels = new WeaponProgressionItem[0];

        public WeaponProgressionTemplate()
        {
        }

        public WeaponProgressionTemplate(ValvivexRoot root) : base(root)
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.id =  _input.ReadString();
                    return;
                case 2:
                    this.weaponLevels =  (WeaponProgressionItem[]) _input.ReadObjects(typeof(WeaponProgressionItem));
                    return;
            }
            _input.Skip();
        }

        public override void Write(ProtoOutput _output)
        {
            // The id is written on every call, even when empty.
            _output.Write(1, this.id);
            // Only a null array is skipped; an empty one is still passed to the output.
            if (this.weaponLevels != null)
            {
                _output.Write(2, this.weaponLevels);
            }
        }
    }
}
