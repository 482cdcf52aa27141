/*
 * Fades an Image's color from its value at Start to targetColor over playTime seconds, sampling a
 * curve picked by curve. Once the timer reaches playTime, Term snaps the image to targetColor and
 * removes the component, so each instance runs one fade.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorControll : MonoBehaviour
{
    public Image image;    // カラー変更する画像
    public float playTime;    // ｐｌａｙｔｉｍｅ後に終了
    public Color targetColor;    // 目標の色
    /// <summary>
    /// Any value other than 1 or 2 falls through to the linear branch.
    /// </summary>
    public int curve;    //  0=線形.1=ritardando.2=accelerando
    public Manager manager;    // マネージャのインスタンス
    private Color startColor;    // 初期色
    private float timer;    // 時間取得用
    private Color setColor;    // 色決定用

    void Start()
    {
        startColor = new Color(image.color.r, image.color.g, image.color.b, image.color.a);
        setColor = new Color(image.color.r, image.color.g, image.color.b, image.color.a);
    }

    void Update()
    {
        if (curve == 1)
        {    // リタルダンド
            setColor.r = manager.Ritardando(playTime, timer, startColor.r, targetColor.r);
            setColor.g = manager.Ritardando(playTime, timer, startColor.g, targetColor.g);
            setColor.b = manager.Ritardando(playTime, timer, startColor.b, targetColor.b);
            setColor.a = manager.Ritardando(playTime, timer, startColor.a, targetColor.a);
        }
        else if (curve == 2)
        {    // アッチェレランド
            setColor.r = manager.Accelerando(playTime, timer, startColor.r, targetColor.r);
            setColor.g = manager.Accelerando(playTime, timer, startColor.g, targetColor.g);
            setColor.b = manager.Accelerando(playTime, timer, startColor.b, targetColor.b);
            setColor.a = manager.Accelerando(playTime, timer, startColor.a, targetColor.a);
        }
        else
        {    // 線形補間（再生時間，経過時間，初期の色，目標の色）
            // Mathf.Lerp clamps t to 0..1; e.g. playTime 2 and timer 0.5 give t 0.25, so a red
            // channel going from 0 to 1 becomes 0.25.
            setColor.r = Mathf.Lerp(startColor.r, targetColor.r, timer / playTime);
            setColor.g = Mathf.Lerp(startColor.g, targetColor.g, timer / playTime);
            setColor.b = Mathf.Lerp(startColor.b, targetColor.b, timer / playTime);
            setColor.a = Mathf.Lerp(startColor.a, targetColor.a, timer / playTime);
        }
        image.color = setColor;

        // The timer advances after the color is applied, so the first frame shows the start color.
        timer += Time.deltaTime;

        if (timer >= playTime)
        {
            Term();
        }
    }

    public void Term()
    {
        // The last interpolated frame used a timer below playTime, so the exact target is set
        // here.
        image.color = targetColor;
        Destroy(this);
    }
}
