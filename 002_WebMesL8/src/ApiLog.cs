/*
 * Saves one interface call as an InterfaceCallRecord row in the main MES database, stamped with
 * the current local time, then writes the same fields to the Apewer log.
 */
using Apewer.Source;
using System;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8
{
    public class ApiLog
    {
        public static void Received(string name, string parameter, string success, string msg)
        {
            using (SqlClient source = new SqlClient(Config.MesMainConnStr))
            {
                string outString = null;
                var log = new InterfaceCallRecord
                {
                    Issuccess = success,
                    msg = msg,
                    name = name,
                    parameter = parameter,
                    create_time = DateTime.Now
                };

                // The text returned by Insert goes to the log along with the call's fields.
                outString = source.Insert(log, null, true);

                Apewer.Logger.Write("ApiLog",success,name, parameter, msg, outString);
            }
        }

    }
}
