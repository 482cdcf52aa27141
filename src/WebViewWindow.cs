/*
 * Shows a web page inside a centered popup window. Start adds and sizes the web view component, so
 * Show, which loads the URL, must be called after it. The view becomes visible when the main
 * window reports opening and is hidden again by Hide. Show also plays a position tween from the
 * given point and registers OnClickOK as the back action; OnClickOK notifies onClose, unregisters
 * it and hides.
 */
using UnityEngine;

/// <summary>
/// WebView表示用ウィンドウ
/// </summary>
public class WebViewWindow : MonoBehaviour
{
    /// <summary>
    /// メインウィンドウ
    /// </summary>
    public CommonWindow mainWindow = null;

    /// <summary>
    /// タイトルキャプション
    /// </summary>
    public UILabel caption = null;

    /// <summary>
    /// OKボタン
    /// </summary>
    public CommonButton buttonOK = null;

    /// <summary>
    /// 位置
    /// </summary>
    public TweenPosition tweenPosition = null;

    /// <summary>
    /// WebViewObject
    /// </summary>
    private WebViewObject webViewObject = null;

    // =========================================================================
    /// <summary>
    /// クローズ時に呼ばれるコールバック
    /// </summary>
    public System.Action onClose = null;

    void Awake()
	{
        // The popup tweens from the Show position to the local origin.
        tweenPosition.to = Vector3.zero;
        tweenPosition.ignoreTimeScale = false;
        tweenPosition.enabled = false;
    }

    static System.Action<string> ls;

    void Start()
    {
        // 指定位置を中心に展開
        float UiScale = Screen.height / 1280f;
        // Sizes scale with screen height against a 1280 reference: on a 720 by 1280 screen, left
        // is (720 - 600) / 2 = 60 and top is (1280 - 850) / 2 = 215.
        int left = (int)((Screen.width  - (600f * UiScale)) / 2);    //指定位置を中心に展開
        int top  = (int)((Screen.height - (850f * UiScale)) / 2);    //指定位置を中心に展開

        // Taking this from the top margin and adding it to the bottom moves the view up by 24
        // pixels without changing its height.
        int offset = 24;    //余白を２４

        // WebViewObject生成と初期化
        webViewObject = gameObject.AddComponent<WebViewObject>();
        webViewObject.Init((msg) => { });

        // 位置指定
        webViewObject.SetMargins(left, top - offset, left, top + offset);

        mainWindow.onOpen = (window) => { webViewObject.SetVisibility(true); };
    }

    /// <summary>
    /// 開く
    /// </summary>
    /// <param name="parentWindow">親ウィンドウ</param>
    /// <param name="pos">アニメーション位置</param>
    /// <param name="title">タイトル</param>
    public void Show(CommonWindow parentWindow, Vector3 pos, string title, string url)
    {
        // タイトルセット
        caption.text = title;

        // リンク先セット＆起動
        webViewObject.LoadURL(url);

        // ウインドウ起動
        mainWindow.Show(parentWindow);
        
        // 小爆発アニメーション
        tweenPosition.from = pos;
        // Matches the scale tween so position and scale finish together.
        tweenPosition.duration = mainWindow.tweenScale.duration;
        tweenPosition.ResetToBeginning();
        tweenPosition.PlayForward();

        // バックで戻れるように追加
        AppMain.GetInstance().AddEscape(OnClickOK);
    }

    /// <summary>
    /// WebView用表示・非表示
    /// </summary>
    public void Hide()
    {
        webViewObject.SetVisibility(false);
        if (mainWindow.isOpen) { mainWindow.Hide(); }
    }

    /// <summary>
    /// OKボタンクリック→Webビューを閉じる
    /// </summary>
    public void OnClickOK()
    {
        // 閉じる通知
        if (onClose != null) { onClose(); }

        // バックを削除
        AppMain.GetInstance().RemoveEscape(OnClickOK);
        Hide();
        
    }

    // チュートリアル用設定
    public void setTutorialWindow()
    {
        // 指定位置を中心に展開
        float UiScale = Screen.height / 1280f;
        // Uses 650 instead of 850 for a shorter view; the component is fetched, not created, so
        // Start must already have run.
        int left = (int)((Screen.width - (600f * UiScale)) / 2);    //指定位置を中心に展開
        int top = (int)((Screen.height - (650f * UiScale)) / 2);    //指定位置を中心に展開

        int offset = 24;    //余白を２４

        // WebViewObject取得
        webViewObject = gameObject.GetComponent<WebViewObject>();

        // 位置指定
        webViewObject.SetMargins(left, top - offset, left, top + offset);
    }
}
