/*
 * Holds one word replacement rule: the word to match, the text that replaces it and a matching
 * mode. The fields map to keys 1 to 3, and each is left out of the stream while it is empty or at
 * the Anywhere mode.
 */
namespace pelvotro.pangolin.config
{
    using System;
    using System.ComponentModel;
    using valvivex;

    [Serializable]
    public class WordSanitizations : ValvivexItem
    {
        [DefaultValue("")]
        public string BadWord = string.Empty;
        [DefaultValue("")]
        public string ReplacementWord = string.Empty;
        /// <summary>
        /// There is no initializer, so the field starts at the enum's zero value. An omitted key 3
        /// reads back as Anywhere only if Anywhere is that zero value.
        /// </summary>
        [DefaultValue(WordSanitizationMode.Anywhere)]
        public WordSanitizationMode Mode;

        public WordSanitizations()
        {
        }

        public WordSanitizations(ValvivexRoot root) : base(root)
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.BadWord =  _input.ReadString();
                    return;
                case 2:
                    this.ReplacementWord =  _input.ReadString();
                    return;
                case 3:
                    this.Mode = (WordSanitizationMode) _input.ReadUint();
                    return;
            }
            _input.Skip();
        }

        public override void Write(ProtoOutput _output)
        {
            // An empty or null word writes no key, so on read it stays at the empty-string
            // initializer.
            if (!string.IsNullOrEmpty(this.BadWord))
            {
                _output.Write(1, this.BadWord);
            }
            if (!string.IsNullOrEmpty(this.ReplacementWord))
            {
                _output.Write(2, this.ReplacementWord);
            }
            if (this.Mode != WordSanitizationMode.Anywhere)
            {
                _output.Write(3, (uint) this.Mode);
            }
        }
    }
}
