/*
 * Holds one image row as public fields; imgbase and httpurl are unchecked strings, and ModelBase
 * starts last_modified and zt at DefaultValue constants.
 */
using System;

namespace DataModels
{
    /// <summary>
    /// 影像照片 sj_photo_img（按 dyb、dybid 对应一条）
    /// </summary>
    public class sj_photo_img : ModelBase
    {
        public string dybid;
        public string yhid;
        public string dyb;
        public string httpurl;
        public string imgbase;
        public DateTime last_modified;
        public byte zt;
    }
}
