/*
 * Handles log commands, each selected by the value from GetFuncParameter: clearing the context
 * log, creating log or info schemas, saving log data to a file, and raising an exception on
 * request.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellanor.Mobile.Model;

namespace Wellanor.Mobile.UI.Action
{
  public class LogAction : AbstractAction
  {
    public LogAction(UserContext context) : base(context) { }

    public override string Name
    {
      get { return "log"; }
    }

    public override async Task Process(Dictionary<string, string> parameters, MessageType messageType)
    {
      if (parameters.GetFuncParameter().Equals("clear"))
      {
        Context.Log.ClearLog();
      }
      else if (parameters.GetFuncParameter().Equals("createdata"))
      {
        string logcontext =  parameters["context"];
        await Context.CreateLogSchema(logcontext);
      }
      else if (parameters.GetFuncParameter().Equals("createinfodata"))
      {
        await Context.CreateInfoSchema();
      }
      else if (parameters.GetFuncParameter().Equals("savelogdata"))
      {
        string type = parameters["type"];
        string file = parameters["logfile"];
        await Context.SaveLogData(file,type);
      }
      else if (parameters.GetFuncParameter().Equals("throwerror"))
      {
        // The exception carries the msg parameter as its message. It is not caught here and
        // propagates to whoever awaits Process.
        throw new System.Exception(parameters["msg"]);
      }

    }
  }
}
