/*
 * Callbacks that objects implement to receive arrow, confirm, cancel and flick input.
 */
using UnityEngine;

//十字キー、フリック入力用
internal interface IKeyListener
{
    void OnArrowKey(KeyInput.Direction dir);//十字キー、矢印キー
    void OnCenterKey();//Enter
    void OnCancelKey();

    void OnFlick (KeyInput.Direction dir, int fingers);
}
