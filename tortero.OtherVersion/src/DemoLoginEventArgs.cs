/*
 * Event payload for login handlers; logout raises the event with null args.
 */
using System;

namespace IxneRix
{
  public class DemoLoginEventArgs : EventArgs
  {
    public DemoLoginModel LoginData { get; set; }
  }
}
