/*
 * Abstract base for undoable commands: subclasses implement Undo, Redo and Merge, and keep the
 * CommandStack passed to the constructor in a protected field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace ImageViewerControl
{
    internal abstract class CommandItem
    {
        protected CommandStack _commandStack;
        public abstract void Undo();
        public abstract void Redo();
        public abstract Boolean Merge(CommandItem newitem);
        protected CommandItem(CommandStack commandStack)
        {
            this._commandStack = commandStack;
        }
    }
}
