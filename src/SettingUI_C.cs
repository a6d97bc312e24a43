/*
 * Drives the settings panel: sound and vibration toggles, a language dropdown, copying the
 * player's uid, and uid and version labels. Awake wires every control once. OnInit, run by the
 * ShowUI callback on each show, redraws the on/off icons and the language toggle from the current
 * state. A language pick calls WebRequestManager.ChangLangue, and only when its callback reports
 * success does it set the current language, redraw the toggle and reload configuration, whose
 * callback refreshes all text through UIManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



public class SettingUI_C : BaseUI_C
{
    public static string prefabPath = "SettingUI";
    private GameObject soundon;
    private GameObject soundoff;
    private GameObject zdon;
    private GameObject zdoff;

    private Toggle languageToggle;
    /// <summary>
    /// 关闭UI
    /// </summary>
    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }
    /// <summary>
    /// 显示UI
    /// </summary>
    public static void ShowUI()
    {
        UIManager.Instance.ShowUI(prefabPath,
            delegate (GameObject ui)
            {
                SettingUI_C component = ui.GetComponent<SettingUI_C>();
                if (component == null)
                {
                    component = ui.AddComponent<SettingUI_C>();
                }
                component.OnInit();
            },
            uiLayer.back);
    }
    private void OnInit()
    {
        UpdateSound();
        UpdateShock();
        UpdateLanguags();
    }
    protected override void Awake()
    {
        base.Awake();
        Button soundButton = transform.Find("soundbutton").GetComponent<Button>();
        // Flips the sound flag on SoundManager and redraws the two icon objects from it; the
        // vibration button below follows the same pattern with isShock.
        soundButton.onClick.AddListener(delegate ()
        {
            SoundManager.Instance.PlaySound(1, false);
            bool sound = SoundManager.Instance.isSound;
            SoundManager.Instance.isSound = !sound;
            UpdateSound();
        });

        transform.Find("copybutton").GetComponent<Button>().onClick.AddListener(delegate ()
        {

            SoundManager.Instance.PlaySound(1, false);
            // Copies the uid through the Android bridge and shows a tip from its completion
            // callback.
            UnitySendAndroid.AndroidCall.OnCopyStr(PlayerManager.Instance.uidData, delegate ()
            {
                CommonTips_C.ShowUI("text_1221");
            });
        });

        soundon = soundButton.transform.Find("toggleon").gameObject;
        soundoff = soundButton.transform.Find("toggleoff").gameObject;
        Button zdButton = transform.Find("zdbutton").GetComponent<Button>();
        zdButton.onClick.AddListener(delegate ()
        {
            SoundManager.Instance.PlaySound(1, false);
            bool shock = SoundManager.Instance.isShock;
            SoundManager.Instance.isShock = !shock;
            UpdateShock();
        });
        zdon = zdButton.transform.Find("toggleon").gameObject;
        zdoff = zdButton.transform.Find("toggleoff").gameObject;

        // Option order must match both the Language cast and the switch cases: 0 Chinese, 1
        // English, 2 Traditional Chinese, 3 Spanish, 4 Portuguese.
        List<string> texts = new List<string>();
        texts.Add("简体中文");
        texts.Add("English");
        texts.Add("繁體中文");
        texts.Add("西班牙语");
        texts.Add("葡萄牙语");

        Dropdown dropdown = transform.Find("langug").GetComponent<Dropdown>();
        dropdown.AddOptions(texts);
        // Set before the listener is added, so showing the current language does not fire a
        // language change.
        dropdown.value = (int)GameManager.Instance.CurrentLanguage;
        dropdown.onValueChanged.AddListener(delegate (int index)
        {
            SoundManager.Instance.PlaySound(1, false);
            // Each case passes its own index to ChangLangue and applies the matching Language only
            // on success; on failure the current language stays as it was. An index outside 0 to 4
            // does nothing.
            switch (index)
            {
                case 0:
                    WebRequestManager.Instance.ChangLangue(delegate (bool issuc)
                    {
                        if (issuc)
                        {
                            GameManager.Instance.CurrentLanguage = Language.Chinese;
                            UpdateLanguags();
                            UpdateConfig();
                        }
                    }, 0);
                    break;
                case 1:
                    WebRequestManager.Instance.ChangLangue(delegate (bool issuc)
                    {
                        if (issuc)
                        {
                            GameManager.Instance.CurrentLanguage = Language.English;
                            UpdateLanguags();
                            UpdateConfig();
                        }
                    }, 1);
                    break;
                case 2:
                    WebRequestManager.Instance.ChangLangue(delegate (bool issuc)
                    {
                        if (issuc)
                        {
                            GameManager.Instance.CurrentLanguage = Language.ChineseTraditional;
                            UpdateLanguags();
                            UpdateConfig();
                        }
                    }, 2);
                    break;
                case 3:
                    WebRequestManager.Instance.ChangLangue(delegate (bool issuc)
                    {
                        if (issuc)
                        {
                            GameManager.Instance.CurrentLanguage = Language.Spanish;
                            UpdateLanguags();
                            UpdateConfig();
                        }
                    }, 3);
                    break;
                case 4:
                    WebRequestManager.Instance.ChangLangue(delegate (bool issuc)
                    {
                        if (issuc)
                        {
                            GameManager.Instance.CurrentLanguage = Language.Portuguese;
                            UpdateLanguags();
                            UpdateConfig();
                        }
                    }, 4);
                    break;
            }
        });

        languageToggle = dropdown.transform.Find("langus").GetComponent<Toggle>();
        transform.Find("uid").GetComponent<Text>().text = "uid:" + PlayerManager.Instance.uidData;
        transform.Find("ver").GetComponent<Text>().text = "ver:" + PlayerManager.Instance.version;
    }

    /// <summary>
    /// Exactly one of the two icons is active, matching the flag.
    /// </summary>
    private void UpdateSound()
    {
        bool sound = SoundManager.Instance.isSound;
        soundon.SetActive(sound);
        soundoff.SetActive(!sound);
    }
    private void UpdateShock()
    {
        bool shock = SoundManager.Instance.isShock;
        zdon.SetActive(shock);
        zdoff.SetActive(!shock);
    }
    /// <summary>
    /// The toggle is on for every language except English.
    /// </summary>
    private void UpdateLanguags()
    {
        languageToggle.isOn = GameManager.Instance.CurrentLanguage == Language.English ? false : true;
    }

    /// <summary>
    /// Reloads configuration for the new language and, once it has loaded, has UIManager redraw all
    /// text.
    /// </summary>
    private void UpdateConfig()
    {
        GameManager.Instance.LoadConfig(delegate ()
        {
            UIManager.Instance.UpdateAllText();
        });
    }
}
