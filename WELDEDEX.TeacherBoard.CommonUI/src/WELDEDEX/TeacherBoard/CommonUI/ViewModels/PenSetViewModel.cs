/*
 * Holds the pen colour, pen width and eraser width for drawing, and passes user actions to
 * subscribers through events. Each setter of the three settings raises PenSetChanged after
 * updating the bound value, while SetData copies another instance's values silently. Clearing,
 * undo and redo only raise events, and the board handling them subscribes elsewhere.
 */
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Windows;

namespace WELDEDEX.TeacherBoard.CommonUI.ViewModels
{
    public class PenSetViewModel : BindableBase
    {

        //画笔和橡皮设置
        private int penWidth = 4;
        private int eraserWidth = 120;
        private string penColor = "#FF5428";

        //最大笔宽
        public const int MaxPenWidth = 30;
        //最大橡皮宽度
        public const int MaxEraserWidth = 300;

        //画笔设置事件
        public event Action<PenSetViewModel> PenSetChanged;
        //清除画板链接
        public event Action ClearBoard;
        //回滚链接
        public event Action<bool> UndoEvent;

        /// <summary>
        /// ShowEraser starts as Visibility.Visible, the enum's default value.
        /// </summary>
        public PenSetViewModel()
        {

        }

        /// <summary>
        /// Writes the backing fields directly, so neither PropertyChanged nor PenSetChanged is
        /// raised.
        /// </summary>
        public void SetData(PenSetViewModel penSet)
        {
            penWidth = penSet.penWidth;
            penColor = penSet.penColor;
            eraserWidth = penSet.eraserWidth;
        }

        /// <summary>
        /// PenSetChanged fires on every assignment, even when the value is unchanged. The
        /// MaxPenWidth and MaxEraserWidth limits are not applied here.
        /// </summary>
        public int PenWidth { get => penWidth; set { SetProperty(ref penWidth, value); PenSetChanged?.Invoke(this); } }

        public int EraserWidth { get => eraserWidth; set { SetProperty(ref eraserWidth, value); PenSetChanged?.Invoke(this); } }

        public string PenColor { get => penColor; set { SetProperty(ref penColor, value); PenSetChanged?.Invoke(this); } }

        private Visibility showEraser;

        public Visibility ShowEraser
        {
            get => showEraser;
            set => SetProperty(ref showEraser, value);
        }


        private DelegateCommand<string> selectedColorCommand;
        public DelegateCommand<string> SelectedColorCommand =>
            selectedColorCommand ?? (selectedColorCommand = new DelegateCommand<string>(ExecuteSelectedColorCommand));

        /// <summary>
        /// The colour string comes straight from the command parameter.
        /// </summary>
        void ExecuteSelectedColorCommand(string parameter)
        {
            PenColor = parameter;
        }

        private DelegateCommand clearStokeCommand;
        public DelegateCommand ClearStokeCommand =>
            clearStokeCommand ?? (clearStokeCommand = new DelegateCommand(ExecuteClearStokeCommand));

        void ExecuteClearStokeCommand()
        {
            ClearBoard?.Invoke();
        }


        private DelegateCommand undoCommand;
        public DelegateCommand UndoCommand =>
            undoCommand ?? (undoCommand = new DelegateCommand(ExecuteUndoCommand));

        void ExecuteUndoCommand()
        {
            // True asks subscribers to undo. Redo below passes false.
            UndoEvent?.Invoke(true);
        }

        private DelegateCommand redoCommand;
        public DelegateCommand RedoCommand =>
            redoCommand ?? (redoCommand = new DelegateCommand(ExecuteRedoCommand));

        void ExecuteRedoCommand()
        {
            UndoEvent?.Invoke(false);
        }
    }
}
