/*
 * Opens and closes the loading prefab on the tip layer. ShowUI attaches the component if the
 * prefab lacks it and then calls the inherited OnInit.
 */
using UnityEngine;
using UnityEngine.UI;
public class ProcessLoadingUI_C : BaseUI_C {
    public static string prefabPath = "ProcessLoadingUI";
    public static void CloseUI() {
        UIManager.Instance.CloseUI(prefabPath, false);
    }
    public static void ShowUI() {
        UIManager.Instance.ShowUI(prefabPath, delegate (GameObject ui) {
            var _ui = ui.GetComponent<ProcessLoadingUI_C>();
            if (_ui == null) {
                _ui = ui.AddComponent<ProcessLoadingUI_C>();
            }
            _ui.OnInit();
        }, uiLayer.tip);
    }


}
