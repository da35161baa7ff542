/*
 * Holds one MMO-scene player's data for bindings. ActorId and ModelId are fixed at construction,
 * while the title, name visibility and teleport position are settable and each setter goes through
 * BindableObject's SetProperty.
 */
using Peppermint.DataBinding;
using UnityEngine;

namespace Assets.Scripts.视图
{
    /// <summary>One player shown in the MMO scene: its title over the head and where a teleport takes you.</summary>
    public class MmoItemViewModel : BindableObject
    {
        public MmoItemViewModel(int actorId, int modelId)
        {
            ActorId = actorId;
            ModelId = modelId;
        }

        /// <summary>
        /// Get-only and set only in the constructor, so they never change for a given instance.
        /// </summary>
        public int ActorId { get; }
        public int ModelId { get; }

        private string _mmoTitle;
        public string MmoTitle
        {
            get { return _mmoTitle; }
            set { SetProperty(ref _mmoTitle, value); }
        }

        private bool _showName;
        public bool ShowName
        {
            get { return _showName; }
            set { SetProperty(ref _showName, value); }
        }

        private Vector3 _teleportPosition;
        public Vector3 TeleportPosition
        {
            get { return _teleportPosition; }
            set { SetProperty(ref _teleportPosition, value); }
        }
    }
}
