namespace SELMELIO.SelvaRa.Common;

public enum ConnectedState
{
	Ok,
	NoInternet,
	InvalidToken
}
