/*
 * Holds one row of the eb_dismensionality table as a serializable object, with one backing field
 * and one virtual get/set property per column and no logic of its own. UserInfoHelp joins
 * eb_userinfo.str_department to this table's eb_id and reads eb_desc as the department name.
 * IsReference on the data contract makes the serializer keep object identity, so an instance
 * referenced twice is written once and read back as one shared object.
 */
using System;





using System.Web.UI;

using System.Web.UI.HtmlControls;

using System.Web.UI.WebControls;

using System.Web.UI.WebControls.WebParts;




using System.Runtime.Serialization;



namespace SYSBase.Model
{
[DataContract(IsReference = true)] 
public class EB_DISMENSIONALITY
 {
    /// <summary>
    /// Leaves every string null, every decimal 0 and both dates null.
    /// </summary>
    public EB_DISMENSIONALITY()
     {
     }

    /// <summary>
    /// The key that eb_userinfo.str_department points to in UserInfoHelp's joins.
    /// </summary>
    string _EB_ID;
    /// <summary>
    /// Only members marked DataMember enter the serialized contract, so the private backing fields
    /// themselves are not written.
    /// </summary>
    [DataMember]
    public virtual string EB_ID
     {
        get
         {
            return _EB_ID;
        }
        set
         {
            this._EB_ID = value;
        }
    }

    /// <summary>
    /// UserDepartment reads this column as the department name.
    /// </summary>
    string _EB_DESC;
    [DataMember]
    public virtual string EB_DESC
     {
        get
         {
            return _EB_DESC;
        }
        set
         {
            this._EB_DESC = value;
        }
    }

    string _EB_PARENT_CODE;
    [DataMember]
    public virtual string EB_PARENT_CODE
     {
        get
         {
            return _EB_PARENT_CODE;
        }
        set
         {
            this._EB_PARENT_CODE = value;
        }
    }

    decimal _EB_LEVEL;
    [DataMember]
    public virtual decimal EB_LEVEL
     {
        get
         {
            return _EB_LEVEL;
        }
        set
         {
            this._EB_LEVEL = value;
        }
    }

    DateTime? _EB_CREATE_DATETIME;
    [DataMember]
    public virtual DateTime? EB_CREATE_DATETIME
     {
        get
         {
            return _EB_CREATE_DATETIME;
        }
        set
         {
            this._EB_CREATE_DATETIME = value;
        }
    }

    DateTime? _EB_LASTMODIFY_DATETIME;
    [DataMember]
    public virtual DateTime? EB_LASTMODIFY_DATETIME
     {
        get
         {
            return _EB_LASTMODIFY_DATETIME;
        }
        set
         {
            this._EB_LASTMODIFY_DATETIME = value;
        }
    }

    string _EB_LASTMODIFYBY;
    [DataMember]
    public virtual string EB_LASTMODIFYBY
     {
        get
         {
            return _EB_LASTMODIFYBY;
        }
        set
         {
            this._EB_LASTMODIFYBY = value;
        }
    }

    string _EB_CREATEBY;
    [DataMember]
    public virtual string EB_CREATEBY
     {
        get
         {
            return _EB_CREATEBY;
        }
        set
         {
            this._EB_CREATEBY = value;
        }
    }

    /// <summary>
    /// Held as decimal here, whereas UserInfoHelp reads the user and role EB_ISDELETE columns as
    /// strings.
    /// </summary>
    decimal _EB_ISDELETE;
    [DataMember]
    public virtual decimal EB_ISDELETE
     {
        get
         {
            return _EB_ISDELETE;
        }
        set
         {
            this._EB_ISDELETE = value;
        }
    }

    string _EB_CHILDREN_LABEL;
    [DataMember]
    public virtual string EB_CHILDREN_LABEL
     {
        get
         {
            return _EB_CHILDREN_LABEL;
        }
        set
         {
            this._EB_CHILDREN_LABEL = value;
        }
    }

    decimal _EB_DELETEABLE;
    [DataMember]
    public virtual decimal EB_DELETEABLE
     {
        get
         {
            return _EB_DELETEABLE;
        }
        set
         {
            this._EB_DELETEABLE = value;
        }
    }

    string _EB_ROOT_CODE;
    [DataMember]
    public virtual string EB_ROOT_CODE
     {
        get
         {
            return _EB_ROOT_CODE;
        }
        set
         {
            this._EB_ROOT_CODE = value;
        }
    }

    decimal _HaveChild;
    [DataMember]
    public virtual decimal HaveChild
     {
        get
         {
            return _HaveChild;
        }
        set
         {
            this._HaveChild = value;
        }
    }

}
}
