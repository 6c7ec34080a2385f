using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Plugin.App.Models
{
    /// <inheritdoc />
    public class PosItem : ReactiveObject
    {
        /// <inheritdoc />
        [Reactive]
        public string Name { get; set; }
        
        /// <inheritdoc />
        [Reactive]
        public string Key { get; set; }
        
        /// <inheritdoc />
        [Reactive]
        public bool Selected { get; set; }
    }
}
