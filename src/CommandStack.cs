using System;
using System.Collections.Generic;
using System.Windows.Ink;

namespace ImageViewerControl
{
    /// <summary>
    /// Undo and redo history over one stroke collection. Changes raised while an undo or redo is
    /// being applied are not recorded as new steps.
    /// </summary>
    internal class CommandStack
    {
        private Stack<CommandItem> _undoStack = new Stack<CommandItem>();
        private Stack<CommandItem> _redoStack = new Stack<CommandItem>();
        private Boolean _applying;

        public StrokeCollection StrokeCollection { get; private set; }

        public CommandStack(StrokeCollection strokes)
        {
            this.StrokeCollection = strokes;
        }

        public Boolean CanUndo
        {
            get { return _undoStack.Count > 0; }
        }

        public Boolean CanRedo
        {
            get { return _redoStack.Count > 0; }
        }

        /// <summary>
        /// A new change drops the steps that could have been redone, and joins the last step when
        /// that step merges it.
        /// </summary>
        public void Enqueue(CommandItem item)
        {
            if (_applying)
            {
                return;
            }
            _redoStack.Clear();
            if (_undoStack.Count == 0 || !_undoStack.Peek().Merge(item))
            {
                _undoStack.Push(item);
            }
        }

        public void Undo()
        {
            if (CanUndo)
            {
                CommandItem item = _undoStack.Pop();
                Apply(item.Undo);
                _redoStack.Push(item);
            }
        }

        public void Redo()
        {
            if (CanRedo)
            {
                CommandItem item = _redoStack.Pop();
                Apply(item.Redo);
                _undoStack.Push(item);
            }
        }

        private void Apply(Action change)
        {
            _applying = true;
            try
            {
                change();
            }
            finally
            {
                _applying = false;
            }
        }
    }
}
