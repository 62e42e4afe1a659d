/*
 * Declares the models for positive-screening case files, signature images and notifications, and
 * binds them to tables in the _FN and _PH databases. Two of them, plus sj_photo_img, are paired
 * with bRzTable change-log bindings. tzxxSave is the only logic. For each recipient it fills a new
 * notification from the sending operator and the caller's arguments, then appends an insert
 * statement and a log statement to two lists owned by the caller. It executes nothing itself, so
 * the caller must run both lists. The log statement is built from the same model, so it records
 * exactly the row being inserted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JDBGeneral;
using DataModels;

namespace DataModels
{
    /// <summary>
    /// 新生儿疾病筛查阳性儿专案（建档、复查、治疗、结案） sj_xsesc_yxeza
    /// </summary>
    public class sj_xsesc_yxeza : ModelBase
    {
        public string zaid;
        public string yhid;
        public decimal cah;
        public string cah_jg;
        public decimal ch;
        public string ch_jg;
        public DateTime csrq;
        public decimal cstz;
        public string csyz;
        public int csyz2;
        public string cxdwid;
        public string cxdwmc;
        public DateTime cxsj;
        public string cxys;
        public string cxysid;
        public string dabh;
        public string dwid;
        public string etid;
        /// <summary>
        /// fc, ja and zl are flags; the fields that share their prefix (fc_, ja_, zl_) hold the
        /// details that go with each flag.
        /// </summary>
        public bool fc;
        public string fc_fcdwmc;
        public DateTime fc_fcsj;
        public string fq_grid;
        public string fq_lxdh;
        public decimal g6pd;
        public string g6pd_jg;
        public bool ja;
        public string ja_dwid;
        public string ja_dwmc;
        public DateTime ja_sj;
        public string ja_ys;
        public string ja_ysid;
        public string ja_yy;
        public string jcjl;
        public DateTime jcjl_sj;
        public DateTime jdrq;
        public string jdys;
        public string jdysid;
        public string jdyy;
        public string jdyyid;
        public string jtzz_arrdqid;
        public string jtzz_dqfhmc;
        public string jtzz_dqid;
        public string jtzz_mx;
        public DateTime last_modified;
        public string mq_grid;
        public string mq_lxdh;
        public decimal pku;
        public string pku_jg;
        public string xb;
        public string xm;
        public bool zl;
        public string zl_dwmc;
        public DateTime zl_kssj;
        public byte zt;
    }

    /// <summary>
    /// 服务签名图片（按档案 daid、服务代码 fwdm 记录签名） sj_sign_img
    /// </summary>
    public class sj_sign_img : ModelBase
    {
        public string sjid;
        public string yhid;
        public string cjr;
        public string daid;
        public string fwdm;
        public DateTime fwrq;
        public string fwyymc;
        public DateTime last_modified;
        public string txsm;
        public byte zt;
    }

    /// <summary>
    /// 通知信息（发给人员的消息：标题、内容、所关联的表与记录、阅读状态） sj_fybj_tzxx
    /// </summary>
    public class sj_fybj_tzxx : ModelBase
    {
        public string tzid;
        public string yhid;
        public string bt;
        public string dwid;
        public string dyb;
        public string dybid;
        public string fsczyid;
        public string fsczyxm;
        public string fsdwid;
        public string fsdwmc;
        public DateTime fssj;
        public string jsryid;
        public string jsryxm;
        public DateTime last_modified;
        public string lx;
        public string nr;
        /// <summary>
        /// tzxxSave creates every notification with yd set to false. It never sets ydsj, which
        /// therefore keeps DateTime.MinValue.
        /// </summary>
        public bool yd;
        public DateTime ydsj;
        public byte zt;
    }
}

namespace BusinessLogic
{
    /// <summary>
    /// 新生儿疾病筛查阳性儿专案
    /// </summary>
    public class bSjxsescyxeza : bTable<bSjxsescyxeza, sj_xsesc_yxeza>
    {
        public bSjxsescyxeza() : base(DbHelper._FN, "sj_xsesc_yxeza", "zaid") { }
    }

    /// <summary>
    /// 服务签名图片
    /// </summary>
    public class bSjsignimg : bTable<bSjsignimg, sj_sign_img>
    {
        public bSjsignimg() : base(DbHelper._PH, "sj_sign_img", "sjid") { }
    }

    /// <summary>
    /// 通知信息
    /// </summary>
    public class bSjfybjtzxx : bTable<bSjfybjtzxx, sj_fybj_tzxx>
    {
        public bSjfybjtzxx() : base(DbHelper._FN, "sj_fybj_tzxx", "tzid") { }

        /// <summary>
        /// 给人员列表中的每人写一条通知：lx 为通知类型（如 msg 消息），dyb、dybid 为通知所关联的表与记录，
        /// nr 为内容，bt 为标题，发送人为当前操作员；新增语句加入 sqlist，日志语句加入 listRz
        /// </summary>
        public static void tzxxSave(loginCzy czy, string lx, string dyb, string dybid, string nr, string bt, List<StaffDictionary> ryList, ArrayList sqlist, ArrayList listRz)
        {
            // A null ryList throws before anything is added, and an empty one adds nothing to
            // either list. Each recipient adds exactly one entry to each list.
            foreach (StaffDictionary ry in ryList)
            {
                sj_fybj_tzxx model = new sj_fybj_tzxx();
                // Each recipient gets its own id from JImportData.GetTableid with the sender's
                // dwid, so one call builds as many rows as there are recipients.
                model.tzid = JImportData.GetTableid(czy.dwid);
                model.yhid = czy.yhid;
                model.bt = bt;
                model.nr = nr;
                model.lx = lx;
                model.dyb = dyb;
                model.dybid = dybid;
                model.jsryid = ry.ryid;
                model.jsryxm = ry.xm;
                model.fsczyid = czy.czyid;
                model.fsczyxm = czy.xm;
                model.fsdwid = czy.dwid;
                model.fsdwmc = czy.dwmc;
                // fssj and last_modified come from two separate DateTime.Now reads, so they can
                // differ by a tick.
                model.fssj = DateTime.Now;
                model.yd = false;
                // dwid and fsdwid both take the sender's unit. The recipient is identified only by
                // jsryid and jsryxm.
                model.dwid = czy.dwid;
                model.zt = 0;
                model.last_modified = DateTime.Now;
                // Only the SQL text is collected here; nothing reaches the database until the
                // caller executes sqlist.
                sqlist.Add(AddSql(model));
                // The log row serializes this same model with czfs "add", so its key and content
                // match the insert above.
                listRz.Add(bRzsjfybjtzxx.WrieteRzSql(model, czy, "add", "通知信息新增"));
            }
        }
    }

    /// <summary>
    /// 阳性儿专案日志
    /// </summary>
    public class bRzsjxsescyxeza : bRzTable<bRzsjxsescyxeza, sj_xsesc_yxeza>
    {
        /// <summary>
        /// RzSql reads the field named zaid from sj_xsesc_yxeza by reflection, so this key must
        /// stay a public field of that model.
        /// </summary>
        public bRzsjxsescyxeza() : base("sj_xsesc_yxeza", "zaid") { }
    }

    /// <summary>
    /// 影像照片日志
    /// </summary>
    public class bRzsjphotoimg : bRzTable<bRzsjphotoimg, sj_photo_img>
    {
        /// <summary>
        /// The log key here is dybid. Because RzSql looks the key up by reflection, sj_photo_img
        /// must have a public field with exactly that name.
        /// </summary>
        public bRzsjphotoimg() : base("sj_photo_img", "dybid") { }
    }

    /// <summary>
    /// 通知信息日志
    /// </summary>
    public class bRzsjfybjtzxx : bRzTable<bRzsjfybjtzxx, sj_fybj_tzxx>
    {
        public bRzsjfybjtzxx() : base("sj_fybj_tzxx", "tzid") { }
    }
}
