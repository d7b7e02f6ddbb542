/*
 * Empty view model for the board window; it holds no state.
 */
namespace TeacherBoard.ViewModels
{
    internal class BoardWindowViewModel
    {
        public BoardWindowViewModel()
        {
        }
    }
}
