// Stand-in for GongSolutions.Wpf.DragDrop 2.x: attached properties, handler interfaces and adorner types; performs no drag.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:gong-wpf-dragdrop", "GongSolutions.Wpf.DragDrop")]

namespace GongSolutions.Wpf.DragDrop
{
    public static class DragDrop
    {
        /// <summary>
        /// Both flags only store a value in this stub. GongSolutions hooks the element's mouse and
        /// drag events when a flag turns true. Here no drag ever starts, and no drag or drop
        /// handler is called.
        /// </summary>
        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false));
        public static bool GetIsDragSource(UIElement target) => (bool)target.GetValue(IsDragSourceProperty);
        public static void SetIsDragSource(UIElement target, bool value) => target.SetValue(IsDragSourceProperty, value);

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false));
        public static bool GetIsDropTarget(UIElement target) => (bool)target.GetValue(IsDropTargetProperty);
        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);

        public static readonly DependencyProperty DragHandlerProperty = DependencyProperty.RegisterAttached(
            "DragHandler", typeof(IDragSource), typeof(DragDrop));
        public static IDragSource GetDragHandler(UIElement target) => (IDragSource)target.GetValue(DragHandlerProperty);
        public static void SetDragHandler(UIElement target, IDragSource value) => target.SetValue(DragHandlerProperty, value);

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop));
        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);
        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);
    }

    public interface IDragInfo
    {
        object Data { get; set; }
        DragDropEffects Effects { get; set; }
        UIElement VisualSource { get; }
        IEnumerable SourceItems { get; }
    }

    public interface IDropInfo
    {
        object Data { get; }
        IDragInfo DragInfo { get; }
        Type DropTargetAdorner { get; set; }
        DragDropEffects Effects { get; set; }
        int InsertIndex { get; }
        object TargetItem { get; }
        UIElement VisualTarget { get; }
    }

    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);
        void Drop(IDropInfo dropInfo);
    }

    public interface IDragSource
    {
        void StartDrag(IDragInfo dragInfo);
        bool CanStartDrag(IDragInfo dragInfo);
        void Dropped(IDropInfo dropInfo);
        void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo);
        void DragCancelled();
        bool TryCatchOccurredException(Exception exception);
    }

    /// <summary>Adorner kinds; only their types are handed around.</summary>
    public class DropTargetAdorners
    {
        public static Type Insert { get; } = typeof(DropTargetInsertionAdorner);
        public static Type Highlight { get; } = typeof(DropTargetHighlightAdorner);
    }

    /// <summary>
    /// These are plain empty classes here. In GongSolutions both derive from Adorner and draw the
    /// insertion line or the highlight.
    /// </summary>
    public class DropTargetInsertionAdorner { }

    public class DropTargetHighlightAdorner { }
}

namespace GongSolutions.Wpf.DragDrop.Utilities
{
    /// <summary>Marker: the namespace is imported by callers, nothing of it is used.</summary>
    public static class DragDropUtilities { }
}
