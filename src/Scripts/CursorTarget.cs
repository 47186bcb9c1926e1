// Something the cursor can hover and click.
public interface CursorTarget
{
    void OnClickDown();
    void OnClickUp();
    void OnHoverEnter();
    void OnHoverExit();
}
