// Stand-in for I2 Localization (Localize component, TermsPopup attribute): working replacement.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// Shows the translation of its term in the Text or TextMeshPro text on the same object:
    /// when enabled, when the term is set while enabled, and when the language changes.
    /// </summary>
    public class Localize : MonoBehaviour
    {
        internal static readonly List<Localize> enabledInstances = new List<Localize>();

        public string mTerm = string.Empty;

        public string Term
        {
            get => mTerm;
            set
            {
                mTerm = value;
                if (isActiveAndEnabled) OnLocalize();
            }
        }

        void OnEnable()
        {
            if (!enabledInstances.Contains(this)) enabledInstances.Add(this);
            OnLocalize();
        }

        void OnDisable()
        {
            enabledInstances.Remove(this);
        }

        internal static void LocalizeAll()
        {
            foreach (var l in enabledInstances.ToArray())
            {
                if (l != null) l.OnLocalize();
            }
        }

        private void OnLocalize()
        {
            if (string.IsNullOrEmpty(mTerm)) return;
            string translation = LocalizationManager.GetTranslation(mTerm);
            var text = GetComponent<UnityEngine.UI.Text>();
            if (text != null)
            {
                text.text = translation;
                return;
            }
            var tmp = GetComponent<TMPro.TMP_Text>();
            if (tmp != null) tmp.text = translation;
        }
    }

    /// <summary>Editor attribute marking a string field as a term; no effect at run time.</summary>
    public class TermsPopup : PropertyAttribute
    {
        public string Filter;

        public TermsPopup(string filter = null)
        {
            Filter = filter;
        }
    }
}
