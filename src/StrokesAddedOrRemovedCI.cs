using System;
using System.Windows.Controls;
using System.Windows.Ink;

namespace ImageViewerControl
{
    /// <summary>
    /// One change of the canvas strokes: the strokes it added and the strokes it removed.
    /// </summary>
    internal class StrokesAddedOrRemovedCI : CommandItem
    {
        private InkCanvasEditingMode _editingMode;
        private StrokeCollection _added, _removed;
        private int _editingOperationCount;

        public StrokesAddedOrRemovedCI(CommandStack commandStack, InkCanvasEditingMode editingMode, StrokeCollection added, StrokeCollection removed, int editingOperationCount)
            : base(commandStack)
        {
            _editingMode = editingMode;
            _added = added;
            _removed = removed;
            _editingOperationCount = editingOperationCount;
        }

        public override void Undo()
        {
            _commandStack.StrokeCollection.Add(_removed);
            _commandStack.StrokeCollection.Remove(_added);
        }

        public override void Redo()
        {
            _commandStack.StrokeCollection.Add(_added);
            _commandStack.StrokeCollection.Remove(_removed);
        }

        /// <summary>
        /// Erasing by point splits strokes into several changes within one gesture; they are
        /// joined here. A piece the gesture both added and removed is left out of both sides.
        /// Pen strokes are never merged.
        /// </summary>
        public override Boolean Merge(CommandItem newitem)
        {
            StrokesAddedOrRemovedCI item = newitem as StrokesAddedOrRemovedCI;
            if (item == null || _editingMode == InkCanvasEditingMode.Ink || item._editingMode != _editingMode || item._editingOperationCount != _editingOperationCount)
            {
                return false;
            }
            foreach (Stroke stroke in item._removed)
            {
                if (_added.Contains(stroke))
                {
                    _added.Remove(stroke);
                }
                else
                {
                    _removed.Add(stroke);
                }
            }
            _added.Add(item._added);
            return true;
        }
    }
}
