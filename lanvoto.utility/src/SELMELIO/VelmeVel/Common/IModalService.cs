/*
 * Contract for showing a UserControl inside a WPF Grid, going back with return values, and locking
 * a named grid with text and progress.
 */
using System.Windows.Controls;

namespace SELMELIO.VelmeVel.Common;

public interface IModalService
{
	void NavigateTo(UserControl uc, Grid grid, BackNavigationHandler backProc);

	void GoBackward(Grid grid, params object[] returnVal);

	void LockWindow(string lockGridName, string strText, bool bShowPro = false);

	void UnLockWindow(string unlockGridName);

	void SetLockScreenTextInfo(string strText);

	void SetProValue(int CurValue, int MaxValue);
}
