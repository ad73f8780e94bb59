using UnityEngine;

// attach to the PIECE to allow a drag
public interface IDraggable
{
    /// <summary>
    /// This is used to show the piece as disabled before the drag begins
    /// </summary>
    bool canBeginDrag();
    /// <summary>
    /// A MonoBehaviour implementing this already meets this member through its own gameObject
    /// property.
    /// </summary>
    GameObject gameObject { get; }
    /// <summary>
    /// called on the piece when the drag begins
    /// returns the game object that is to be the drag image - this can be the same as the target
    /// or a clone of it if you need to continue to select the baseTarget while dragging
    /// </summary>
    GameObject dragWillBegin();
    /// <summary>
    /// Called on the piece when a drag ends on a destination that accepted it.
    /// </summary>
    void dragDidComplete();
    /// <summary>
    /// Called on the piece when a drag ends without being dropped.
    /// </summary>
    void dragDidCancel();
}

// attach to the DESTINATION to allow a drop
public interface IDropDestination
{
    /// <summary>
    /// will be called with the pice being dragged
    /// </summary>
    /// <returns><c>true</c>, if the object can be dropped on the destination, <c>false</c> otherwise.</returns>
    /// <param name="sourceObject">Source object.</param>
    bool canAccept(IDraggable sourceObject);
    /// <summary>
    /// Called only after canAccept returned true for the same piece.
    /// </summary>
    void completeDrag(IDraggable sourceObject);

}
