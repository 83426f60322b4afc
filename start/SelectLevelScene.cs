// The SelectLevel scene: the level buttons of the current subworld in a scrolled grid.
using UnityEngine;
using UnityEngine.UI;

public static class SelectLevelScene
{
    public static void Build ()
    {
        SelectLevelController c = Ui.Add<SelectLevelController> (Ui.Node ("SelectLevel", null, true, 500, 800));
        c.scrollRect.transform.SetParent (c.mainUI, false);
        Ui.Size (c.scrollRect, 500, 300);
        c.scrollContent.SetParent (c.scrollRect.transform, false);
        c.scrollContent.sizeDelta = new Vector2 (500, 0);
        GridLayoutGroup grid = c.scrollContent.gameObject.AddComponent<GridLayoutGroup> ();
        grid.spacing = new Vector2 (20, 20);
        c.scrollContent.gameObject.AddComponent<ContentSizeFitter> ();
    }
}
