/*
 * Holds simple property-backed reply classes. Base carries a status flag, a message and a code,
 * and Resp inherits these and adds a data property.
 */
using System;
using System.Web;
using Corelib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data.SqlClient;
using SelriTo.common;
using Renci.SshNet;
namespace SelriTo.TorriNo
{
    public class Base
    {
       private Boolean statusField;
       private string msgField;
       private string codeField;

       public Boolean status{ get{return this.statusField;} set{this.statusField=value;}}
       public string msg { get{return this.msgField;} set{this.msgField=value;}}
       public string code { get{return this.codeField;} set{this.codeField=value;}}
          /// <summary>
          /// Until they are set, status is false and msg and code are null.
          /// </summary>
          public Base()
       {
       }
    }
    public class Resp : Base
    {
        private _data dataField;

        public _data data { get { return this.dataField; } set { this.dataField = value; } }
        

        /// <summary>
        /// data stays at its default until it is assigned.
        /// </summary>
        public Resp()
        {}
        }
}
