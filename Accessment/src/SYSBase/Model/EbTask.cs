/*
 * Serializable task record with virtual members; EbFrom and EbTo are non-nullable DateTime, so an
 * unset value is DateTime.MinValue, while EbAllDay is a string and EbColor an int.
 */
using System;

namespace SYSBase.Model
{
    /// <summary>
    /// 任务实体类
    /// </summary>
    [Serializable]
    public class EbTask
    {
        public virtual int EbTaskCode { get; set; }

        public virtual string EbUserCode { get; set; }

        public virtual string EbTitle { get; set; }

        public virtual string EbDesc { get; set; }

        public virtual DateTime EbFrom { get; set; }

        public virtual DateTime EbTo { get; set; }

        public virtual string EbAllDay { get; set; }

        public virtual int EbColor { get; set; }
    }
}
