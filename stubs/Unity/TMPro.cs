// Stand-in for TextMesh Pro's UI text component (TMPro.TextMeshProUGUI): it only keeps its text.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }
}
