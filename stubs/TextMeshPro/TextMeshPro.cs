// Stand-in for TextMesh Pro's TextMeshPro (world text) and TextMeshProUGUI (canvas text) components (TextMesh Pro is not available here).
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
