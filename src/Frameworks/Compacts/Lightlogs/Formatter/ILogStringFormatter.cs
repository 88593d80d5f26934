/*
 * Contract shared by the log formatters: turn one log object into text.
 */
namespace ZenriTec.Frameworks.Compacts.LightLogs.Formatter
{
    using System;

    public interface ILogStringFormatter
    {
        String Render(Object log);
    }
}
