/*
 * Caption, kind and a clean flag for one on-screen button.
 */
using Plugin.App.Enums;

namespace Plugin.App.Models {
    public class ButtonData {
        public string     Content { get; set; } = string.Empty;
        public bool       IsClean { get; set; }
        public ButtonType Type    { get; set; }
    }
}
