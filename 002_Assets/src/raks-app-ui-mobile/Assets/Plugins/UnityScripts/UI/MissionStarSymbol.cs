/*
 * Exposes a MissionStarWidget's AutoInit flag and Title text as UISymbolProperty properties and
 * lets its Init be triggered, guarding every access against a missing widget.
 */
using UnityEngine;
using pelvotro.unityui;



    public class MissionStarSymbol : MonoBehaviour
    {
        public MissionStarWidget MissionObject;

        [UISymbolProperty]
        public bool AutoInit
        {
            get
            {
                // With no widget assigned, reads return false and writes are dropped.
                return this.MissionObject != null ? this.MissionObject.AutoInit : false;
            }
            set
            {
                if (this.MissionObject != null)
                {
                    this.MissionObject.AutoInit = value;
                }
            }
        }

        [UISymbolProperty]
        public string Title
        {
            get
            {
                // Both the widget and its Title text must exist; otherwise the getter yields an
                // empty string and the setter does nothing.
                return this.MissionObject != null && this.MissionObject.Title != null ? this.MissionObject.Title.text : string.Empty;
            }
            set
            {
                if (this.MissionObject != null && this.MissionObject.Title != null)
                {
                    this.MissionObject.Title.text = value;
                }
            }
        }

        public void Init()
        {
            if (this.MissionObject != null)
            {
                // Passing true makes the widget rebuild its stars and rewards from the current app
                // profile.
                this.MissionObject.Init(App.Instance.Profile, true);
            }
        }
    }
