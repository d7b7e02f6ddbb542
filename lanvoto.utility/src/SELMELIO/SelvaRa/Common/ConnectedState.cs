/*
 * Three connection states; every other member is an alias sharing one of their values.
 */
namespace SELMELIO.SelvaRa.Common;

public enum ConnectedState
{
	Ok,
	NoInternet,
	InvalidToken,
	isOnline = Ok,
	IntrenetConnected = Ok,
	offline = NoInternet,
	Offline = NoInternet,
	offline_unplug = NoInternet,
	DisNetwork = NoInternet,
	Bad = NoInternet,
	DisLogin = InvalidToken
}
