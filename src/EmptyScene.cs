/*
 * Boot scene that settles the UI language, hides its permission, confirm and exit panels and the
 * continue button, then loads the Splash scene right away.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EmptyScene : MonoBehaviour {
    public RectTransform permissionInfo, confirmInfo;
    public Button requestBtn, cancelBtn, confirmBtn;
    public RectTransform userPermissionPanel, exitPanel;
    public Button agreeBtn, notAgreeBtn, backBtn, exitBtn;
    public Button userInfoBtn, userInfoBtn2, continueAskBtn;
    bool isLoading = false;


    // Start is called before the first frame update
    void Start() {
        // A saved language is applied as is. Otherwise the device language is used if localization
        // supports it, else the first known language. That choice is saved along with an
        // IS_CHINESE flag, which is written only on this first-choice path.
        string language = null;
        language = NorbeVexPlayerPrefs.GetString(GlobalConstant.LANGUAGE, null);
        if (language != null) {
            I2.Loc.LocalizationManager.CurrentLanguage = language;
        } else {
            language = I2.Loc.LocalizationManager.GetCurrentDeviceLanguage();
            if (!I2.Loc.LocalizationManager.HasLanguage(language)) {
                language = I2.Loc.LocalizationManager.GetAllLanguages()[0];
            }
            I2.Loc.LocalizationManager.CurrentLanguage = language;
            NorbeVexPlayerPrefs.SetBool(GlobalConstant.IS_CHINESE, I2.Loc.LocalizationManager.CurrentLanguage == "Chinese");
            NorbeVexPlayerPrefs.SetString(GlobalConstant.LANGUAGE, I2.Loc.LocalizationManager.CurrentLanguage);
        }
        permissionInfo.gameObject.SetActive(false);
        confirmInfo.gameObject.SetActive(false);

        userPermissionPanel.gameObject.SetActive(false);
        exitPanel.gameObject.SetActive(false);

        continueAskBtn.gameObject.SetActive(false);
        LoadScene();
    }

    void LoadScene() {
        // Loads by name, so a scene called "Splash" must be in the build's scene list.
        SceneManager.LoadScene("Splash");
    }
}
