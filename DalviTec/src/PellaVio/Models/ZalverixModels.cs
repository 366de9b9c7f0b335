/*
 * Plain data classes whose string properties Json.NET fills by name; tbActUser also carries a
 * nested creation converter that Json.NET can use to build new instances.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PellaVio.Models
{
    /// <summary>
    /// The lower-case names map straight to JSON keys of the same spelling, since no attributes
    /// rename them.
    /// </summary>
    public class ErrorMsg
    {
        public string error { get; set; }
        public string error_description { get; set; }
    }
    /// <summary>
    /// Every field, including times and order, is held as a string, so no date or number parsing
    /// happens in this class.
    /// </summary>
    class tbActUser
    {
        public string USER_ID { get; set; }                //用户ID
        public string USER_NAME { get; set; }              //用户姓名
        public string USER_CODE { get; set; }              //登陆账号
        public string USER_PWD { get; set; }               //登陆密码
        public string DISPLAY_NAME { get; set; }           //显示名称
        public string PHONE { get; set; }                  //手机
        public string LAST_LOGINTIME { get; set; }         //上次登录时间
        public string LOGIN_IP { get; set; }               //登陆IP
        public string MEMBER_TYPE { get; set; }            //人员类型
        public string ORG_ID { get; set; }                 //组织ID
        public string STATUS { get; set; }                 //状态
        public string DISP_ORDER { get; set; }             //显示顺序
        public string CREATION_TIME { get; set; }          //创建时间
        public string CREATOR_USERID { get; set; }         //创建人ID

        /// <summary>
        /// Create ignores objectType and returns an empty tbActUser, which Json.NET then populates
        /// from the JSON.
        /// </summary>
        public class Converter : CustomCreationConverter<tbActUser>
        {
            public override tbActUser Create(Type objectType)
            {
                return new tbActUser();
            }
        }
    }
    /// <summary>
    /// Like tbActUser, every field is a string; this class has no converter of its own.
    /// </summary>
    public class tbEmsExamCourse
    {
      public string EXAM_COURSE_ID { get; set; }        //考试安排明细ID
      public string EXAM_ID { get; set; }               //考试ID
      public string COURSE_ID { get; set; }             //科目ID
      public string IS_COMPLETE { get; set; }            //是否完善
      public string STATUS { get; set; }                 //状态
      public string DISP_ORDER { get; set; }             //显示顺序
      public string CREATION_TIME { get; set; }          //创建时间
      public string CREATOR_USERID { get; set; }         //创建人ID
  }
}
