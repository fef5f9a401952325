/*
 * Builds video-service queries for MV categories, filtered MV pages and a single MV, and sends
 * each one with the base class's Get. GetByType puts the type's c_value into one of three filter
 * slots of a server template, sets the other two to -1 and appends the page index and page size.
 */
using ZalteTec.Common;
using ZalteTec.Helper;
using ZalteTec.Models;
using ZalteTec.Models.Enum;
using Windows.UI.Xaml.Data;


namespace ZalteTec.Protocol
{
    public class ProtocolMV : ProtocolBase
    {
        public ProtocolMV() : base(CgiSource.Vedio)
        { }

        /// <summary>
        /// 获取类别
        /// </summary>
        public void GetMvTypes()
        {
            string model = Helper.Protocol.GetMVTypesStr();
            Get(model);
        }

        /// <summary>
        /// 根据条件筛选MV
        /// </summary>
        /// <param name="mvType"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pagesize"></param>
        public void GetByType(MvType mvType, int pageIndex, int pagesize)
        {
            string model = Helper.Protocol.GetMVByTypeStr();
            string postData = string.Empty;

            // For any other TypeAccording value, postData stays empty and Get is still called with
            // the empty string.
            switch (mvType.TypeAccording)
            {
                case MvTypeAccording.Area: // 根据地域筛选
                    // The template's first three slots are genre, area and year in that order; -1
                    // leaves a slot unfiltered.
                    postData = string.Format(model, -1, mvType.c_value, -1, pageIndex, pagesize);
                    break;
                case MvTypeAccording.Genre: // 根据类型筛选
                    postData = string.Format(model, mvType.c_value, -1, -1, pageIndex, pagesize);
                    break;
                case MvTypeAccording.Year: // 根据年代筛选
                    postData = string.Format(model, -1, -1, mvType.c_value, pageIndex, pagesize);
                    break;
                default:
                    break;
            }
            Get(postData);
        }

        /// <summary>
        /// 获取一条MV
        /// </summary>
        /// <param name="mvModel"></param>
        public void GetMv(MvModel mvModel)
        {
            // The MV request is a URL formatted with the MV's c_vid.
            string getMvInfo = string.Format(ZalteTecServerInfo.QQVideo_GetMV, mvModel.c_vid);
            Get(getMvInfo);
        }
    }
}
