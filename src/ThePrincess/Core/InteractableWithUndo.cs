namespace ThePrincess.Core
{
    /// <summary>
    /// An object whose state (whether it is shown) UndoController saves before a move and puts
    /// back when that move is undone.
    /// </summary>
    public abstract class InteractableWithUndo : InteractableBase
    {
    }
}
