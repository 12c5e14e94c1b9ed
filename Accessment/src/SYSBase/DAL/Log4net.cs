/*
 * Writes application log entries through one log4net logger named "AppLogger" and reads them back
 * from the eb_log table. Each write reloads log4net.config from the application base directory,
 * checks the configured appenders with CheckPath, sets the IpAddress and UserId thread-context
 * properties and then calls the ILog method for the requested level. CheckPath throws when a
 * rolling log file is missing or when a SQL Server or Oracle ADO.NET appender cannot open its
 * connection, so a failed check stops the write. SysLogReport builds a filtered query over eb_log
 * through DataAccess.
 */
using log4net;
using log4net.Config;
using System;
using System.Data.SqlClient;
using System.Data.OracleClient;
using System.IO;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using log4net.Util;
using System.Text;
using System.Data;
using System.Linq;

namespace SYSBase.DAL
{
    /// <summary>
    /// Severity passed to WirteEntryWithAll; each value maps to the ILog method of the same name.
    /// </summary>
    public enum LogType
    {
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
    /// <summary>
    /// 动态约束Log4net的配置
    /// </summary>
    public class Log4net
    {
        /// <summary>
        /// 配置文件的路径
        /// </summary>
        static FileInfo configFile = new FileInfo(AppDomain.CurrentDomain.BaseDirectory + "log4net.config");

        /// <summary>
        /// Record构造类,直接记录日志
        /// </summary>
        static ILog log = LogManager.GetLogger("AppLogger");
        /// <summary>
        /// 带参数的记录操作
        /// </summary>
        /// <param name="message"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static bool WirteEntry(string message, LogType t)
        {
            // The shorter overloads pass empty strings for the context they lack.
            return WirteEntryWithAll(message, t,"", "");
        }
        /// <summary>
        /// 带参数的记录操作
        /// </summary>
        /// <param name="message"></param>
        /// <param name="t"></param>
        /// <param name="IpAddress"></param>
        /// <returns></returns>
        public static bool WirteEntryWithIp(string message, LogType t, string IpAddress)
        {
            return WirteEntryWithAll(message, t, IpAddress, "");
        }
        /// <summary>
        /// 带参数的记录操作
        /// </summary>
        /// <param name="message"></param>
        /// <param name="t"></param>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public static bool WirteEntryWithUser(string message, LogType t, string UserId )
        {
            return WirteEntryWithAll(message, t, "", UserId);
        }
        /// <summary>
        /// 带参数的记录操作
        /// </summary>
        /// <param name="message"></param>
        /// <param name="t"></param>
        /// <param name="IpAddress"></param>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public static bool WirteEntryWithAll(string message, LogType t,  string IpAddress,string UserId)
        {         
            //读取Log4net的配置文件  
            log4net.Config.XmlConfigurator.Configure(configFile);
            //检验Log4net所要求的配置
            CheckPath(log);
            // Falls back to a logger named after this class when the static field is null.
            if (log == null)
                log = LogManager.GetLogger(typeof(Log4net));
            try
            {
                // ThreadContext properties belong to the current thread and stay set after the
                // call, so they are overwritten on every write; an empty string replaces any value
                // left by an earlier call on the same thread. Layouts can read them as
                // %property{IpAddress} and %property{UserId}.
                ThreadContext.Properties["IpAddress"] = IpAddress;
                ThreadContext.Properties["UserId"] = UserId;

                switch (t)
                {
                    case LogType.Debug:
                        log.Debug(message);
                        break;
                    case LogType.Error:
                        log.Error(message);
                        break;
                    case LogType.Info:
                        log.Info(message);
                        break;
                    case LogType.Fatal:
                        log.Fatal(message);
                        break;
                    case LogType.Warn:
                        log.Warn(message);
                        break;
                }
                return true;
            }
            catch (Exception e)
            {
                // Only the message survives, prefixed with 【SYS】; the original exception is not
                // attached. Failures from Configure or CheckPath occur before this try and
                // propagate as thrown.
                throw new Exception("【SYS】" + e.Message);
            }
           
        }

        /// <summary>
        /// 测试修改记录管理系统日志的文件存储的动态路径
        /// </summary>
        /// <param name="iLog"></param>
        /// <param name="fileName"></param>
        private void ChangeLog4netLogFileName(ILog iLog, string fileName)
        {
            // Points every RollingFileAppender of the logger at fileName, creating an empty file
            // when it does not exist, then gives the appender a new StreamWriter built from its
            // File, AppendToFile and Encoding. A logger that is not a LogImpl is left as is.
            LogImpl imp = iLog as LogImpl;
            if (imp != null)
            {
                Logger lg = imp.Logger as Logger;
                AppenderCollection cac = lg.Appenders;

                for (int i = 0; i < cac.Count; i++)
                {
                    RollingFileAppender fi = cac[i] as RollingFileAppender;

                    if (fi != null)
                    {
                        fi.File = fileName;
                        if (!File.Exists(fileName))
                        {
                            File.Create(fileName).Dispose();
                        }
                        ((FileAppender)fi).Writer = new StreamWriter(((FileAppender)fi).File, ((FileAppender)fi).AppendToFile, ((FileAppender)fi).Encoding);
                    }
                }
            }
        }

        /// <summary>
        /// 获取系统日志报表
        /// </summary>
        /// <param name="datefrom"></param>
        /// <param name="dateto"></param>
        /// <param name="level"></param>
        /// <param name="usercode"></param>
        /// <returns></returns>
        public static DataSet SysLogReport(DateTime? datefrom, DateTime? dateto, string level, string usercode = null)
        {
            using (DataAccess _access = new DataAccess())
            {
                // "where 1=1" lets each optional filter below start with " and".
                StringBuilder sql = new StringBuilder("select eb_date,eb_loglevel,eb_ipaddress,eb_userid,eb_message from eb_log where 1=1 ");
                // Dates are turned into culture-dependent short date strings before
                // DataAccess.parse receives them.
                if (datefrom.HasValue)
                    sql.Append(" and eb_date >= " + _access.parse(datefrom.Value.ToShortDateString()));
                if (dateto.HasValue)
                    sql.Append(" and eb_date <= " + _access.parse(dateto.Value.ToShortDateString()));
                if (!string.IsNullOrEmpty(level))
                    sql.Append(" and eb_loglevel = '" + level.Replace("'", "’") + "'");
                var l_dp = new System.Collections.Generic.List<dsParams>();
                if (!string.IsNullOrEmpty(usercode))
                {
                    // Only the user filter is bound as a parameter.
                    sql.Append(" and eb_userid = ?");
                    l_dp.Add(new dsParams("eb_userid", usercode));
                }

                try
                {
                    return _access.GetDataset(sql.ToString(), l_dp, CommandType.Text);
                }
                catch (Exception e)
                {
                    // The new exception carries e.InnerException as its inner exception, not e
                    // itself.
                    throw new Exception("【SYS】查询系统日志报表失败，错误信息如下：\r\n" + e.Message, e.InnerException);
                }
            }
        }


        /// <summary>
        /// 测试检验路径是否正确
        /// </summary>
        /// <param name="iLog"></param>
        private static void CheckPath(ILog iLog)
        {
            // Checks every appender of the logger: a RollingFileAppender's target file must
            // already exist, and an AdoNetAppender named exactly "ADONetAppender_SqlServer" or
            // "AdoNetAppender_Oracle" must be able to open its connection, which is closed again
            // at once. ADO.NET appenders with other names are not checked.
            try
            {
                LogImpl imp = iLog as LogImpl;
                if (imp != null)
                {
                    Logger lg = imp.Logger as Logger;
                    AppenderCollection cac = lg.Appenders;

                    for (int i = 0; i < cac.Count; i++)
                    {
                        RollingFileAppender File = cac[i] as RollingFileAppender;                       
                        AdoNetAppender adoApper = cac[i] as AdoNetAppender;
                        if(File!=null)
                        {
                            if (!System.IO.File.Exists(File.File))
                            {
                                throw new Exception("【SYS】指定的文件夹" + File.File + "不存在,你可能不是管理员,不能将日志放在区盘根目录下，请创建一个文件夹用于存放日志文件");
                            }
                        }
                        if(adoApper!=null)
                        {
                            string conString=  adoApper.ConnectionString;
                            try
                            {
                                if (adoApper.Name == "ADONetAppender_SqlServer")
                                {
                                    using (SqlConnection conn = new SqlConnection(conString))
                                    {
                                        conn.Open();
                                    }
                                }
                                if (adoApper.Name == "AdoNetAppender_Oracle")
                                {
                                    using (OracleConnection conn = new OracleConnection(conString))
                                    {
                                        conn.Open();
                                    }
                                }
                                
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("【SYS】可能数据库连接错了" + ex.Message, ex.InnerException);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Inner failures are wrapped again, so a missing log file surfaces as
                // "【SYS】【SYS】指定的文件夹…".
                throw new Exception("【SYS】" + e.Message, e.InnerException);
            }
        }
        /// <summary>
        /// 总的检验
        /// </summary>
        private static void CheckAll()
        {
            // Checks run in order: load the config, ensure a logger, require debug level to be
            // enabled, require the config file to exist, then CheckPath; a config that does not
            // enable debug fails here even when the file exists.
            try
            {
                log4net.Config.XmlConfigurator.Configure(configFile);

                if (log == null)
                    log = LogManager.GetLogger(typeof(Log4net));

                if (!log.IsDebugEnabled)
                {
                    throw new Exception("有可能log4net.config路径不对，请查看");
                }

                if(!configFile.Exists)
                {
                    throw new Exception("指定的log4net.config文件不存在，请查看路径是否正确");
                }
                CheckPath(log);
            }
            catch (Exception e)
            {
                throw new Exception("【SYS】" + e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Loads the configuration without any of the appender checks done on each write.
        /// </summary>
        public static void Init()
        {
            log4net.Config.XmlConfigurator.Configure(configFile);
        }
    }
}
