/*
 * Draws a speedometer dial near the bottom centre of the screen and a needle texture rotated by
 * angle, until hideNoodle turns both off for good.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RotatableGuiItem : MonoBehaviour
{
    public Texture2D speedoTexture;
    public Texture2D texture;
    public float angle;
    private Rect sRect;
    private Vector2 pivot;
    private bool noNoodle;

    void Start()
    {
        noNoodle = false;
    }

    void hideNoodle()
    {
        noNoodle = true;
    }

    void OnGUI()
    {
        if (noNoodle)
        {
            return;
        }
        GUI.DrawTexture(new Rect(Screen.width / 2 + 165, Screen.height - 144, 128f, 128f), speedoTexture);
        Matrix4x4 savedMatrix = GUI.matrix;
        Vector2 needlePivot = new Vector2(Screen.width / 2 + 173 + 64, Screen.height - 134 + 64);
        // The pivot is the centre of the 128 by 128 needle rect, so an angle of 95 draws the
        // needle texture unrotated.
        GUIUtility.RotateAroundPivot(angle - 95f, needlePivot);
        sRect = new Rect(Screen.width / 2 + 173, Screen.height - 134, 128f, 128f);
        GUI.depth = -6;
        GUI.DrawTexture(sRect, texture);
        // Restores the matrix so that later GUI calls are not rotated.
        GUI.matrix = savedMatrix;
    }
}
