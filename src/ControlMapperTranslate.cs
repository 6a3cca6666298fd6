/*
 * On each enable, picks the LanguageData whose name equals I2's current language and assigns it to
 * the sibling ControlMapper. Awake must have cached the mapper first. If no name matches, the
 * mapper keeps its existing language.
 */
using I2.Loc;
using UnityEngine;

[RequireComponent(typeof(Rewired.UI.ControlMapper.ControlMapper))]
public class ControlMapperTranslate : MonoBehaviour
{
    public Rewired.UI.ControlMapper.LanguageData[] languageDatas;

    private Rewired.UI.ControlMapper.ControlMapper mapper;

    private void Awake()
    {
        mapper = GetComponent<Rewired.UI.ControlMapper.ControlMapper>();
    }

    private void OnEnable()
    {
        string languageKey = LocalizationManager.CurrentLanguage;
        for (int i = 0; i < languageDatas.Length; i++)
        {
            if (languageDatas[i].name == languageKey)
            {
                mapper.language = languageDatas[i];
                return;
            }
        }
    }
}
