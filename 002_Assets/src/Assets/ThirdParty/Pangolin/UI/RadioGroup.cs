/*
 * Makes a set of buttons act as a single-choice group: pressing an entry's button selects it, and
 * only the selected entry's SelectionView is shown. The choice is kept as an index into entries,
 * where -1 means nothing is chosen, and GetValue turns that index into the entry's Value string.
 */
using System;
using UnityEngine;

public class RadioGroup : MonoBehaviour
{
    [SerializeField]
    private RagioGroupEntry[] entries;

    private int selectedEntry = -1;
    /// <summary>
    /// Start applies any value above -1 after clamping it into the entries range. For example, 5
    /// with three entries selects index 2, while -1 leaves the group with nothing chosen.
    /// </summary>
    public int defaultSelection = -1;

    void Start()
    {
        foreach (var entry in this.entries)
        {
            entry.SelectionButton.onClick.AddListener(() => OnSelectionClick(entry));
        }
        if (defaultSelection > -1)
            Select(Mathf.Clamp(defaultSelection, 0, this.entries.Length - 1));
    }

    private void OnSelectionClick(RagioGroupEntry entry)
    {
        int selection = ArrayUtils.IndexOf(this.entries, entry);
        if (this.selectedEntry == selection)
        {
            return;
        }

        Select(selection);
    }

    public void Select(int index)
    {
        index = Mathf.Clamp(index, 0, this.entries.Length - 1);
        this.selectedEntry = index;
        for (int i = 0; i < this.entries.Length; i++)
        {
            var entry = this.entries[i];
            bool isOn = i == index;
            if (entry.SelectionView != null)
            {
                entry.SelectionView.gameObject.SetActive(isOn);
            }
        }
    }

    public string GetValue()
    {
        return (this.selectedEntry <= -1) ? null : this.entries[this.selectedEntry].Value;
    }

    public int GetSelectedIndex()
    {
        return this.selectedEntry;
    }
}

[Serializable]
public class RagioGroupEntry
{
    public UnityEngine.UI.Button SelectionButton;
    public Transform SelectionView;
    public string Value;
}
