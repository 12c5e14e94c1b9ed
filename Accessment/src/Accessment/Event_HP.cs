/*
 * Creates event records and reads them back. An attached Base64 picture is written as a JPEG file
 * under Filepath, and only its file name is stored. On read, that name is prefixed with a web
 * path. Both paths are read from appSettings once, when the class is first used.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Accessment
{
    public class Event_HP
    {
        public static string Filepath = ConfigurationManager.AppSettings["Filepath"];
        public static string WebPath_EventPic = ConfigurationManager.AppSettings["WebPath_EventPic"];

        public bool EventCreate(string request)
        {
            EB_EVENT ev = Transform.JsonToObject<EB_EVENT>(request);
            //后台保存图片
            if (!String.IsNullOrEmpty(ev.EB_PIC))
            {
                string fileName = ev.EB_EVENT_ID + ".jpg";
                // Rejects IDs with invalid file name characters or a directory part, such as
                // "../x", so the file is written directly inside Filepath.
                if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || fileName != Path.GetFileName(fileName))
                {
                    throw new Exception("事件编号不合法！");
                }
                // Bad Base64 or bytes that are not an image throw here, before any file or record
                // is written.
                Image img = Image.FromStream(new MemoryStream(Convert.FromBase64String(ev.EB_PIC)));   //byte[]数组到图片
                string file = Path.Combine(Filepath, fileName);
                img.Save(file);
                // The record keeps only the file name; ConvertPic adds the web prefix when events
                // are read.
                ev.EB_PIC = fileName;
            }
            common.BaseAction<EB_EVENT>(ev, OperationEnum.Create);
            return true;
        }

        public void EventAction(EB_EVENT obj, OperationEnum op)
        {
            common.BaseAction<EB_EVENT>(obj, op);
        }

        public List<EB_EVENT> GetEventType(string EB_EVENT  = null)
        {
            // Without an argument returns every event; each row passes through ConvertPic.
            string sql = "select * from EB_EVENT where 1= 1 " + (EB_EVENT == null ? "" : " and EB_EVENT_ID = " + common.parsetext(EB_EVENT));
            return common.BaseQuery<EB_EVENT>(sql, ConvertPic);
        }

        public EB_EVENT ConvertPic(EB_EVENT ev)
        {
            // With an ID of 667 the value becomes the prefix followed by "667.jpg"; when the
            // stored name is null, concatenation leaves only the prefix.
            ev.EB_PIC = WebPath_EventPic + ev.EB_PIC;
            return ev;
        }
    }
}
