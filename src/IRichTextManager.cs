/*
 * Chat-face sprites of a rich text: the width in characters and the frame at a time of a face,
 * and the underline sprite.
 */
using UnityEngine;

public interface IRichTextManager
{
    int GetCharNum(int face_id);
    Sprite GetSprite(int face_id, float time_start);
    Sprite GetUnderLineSprite(bool has_anim);
    bool HasAnim(int face_id);
}
