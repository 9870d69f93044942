/*
 * What gives rich texts their chat-face sprites (RichTextRender.manager).
 */
public interface IRichTextManager
{
}
