/*
 * Shape of the server's JSON reply to a transaction: a success flag, a message, login-state flags
 * and the returned records.
 */
using System.Collections.Generic;


namespace ZendeNex {
  public abstract class SqlThingResult {





    public List<SqlThingData> content;
    public bool loginDifferentUser;
    public bool loginError;
    public bool loginUnknown;
    public string msg;
    public bool result;
    protected SqlThingResult() { }
  }
}
