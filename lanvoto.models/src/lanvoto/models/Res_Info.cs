using Newtonsoft.Json;
using Prism.Mvvm;

namespace lanvoto.models
{
    /// <summary>
    /// 资源详情
    /// </summary>
    public class Res_Info
    {
        /// <summary>
        /// 资源详情唯一ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 资源详情关键标签
        /// </summary>
        public string keywords { get; set; }

        /// <summary>
        /// 资源详情简介
        /// </summary>
        public string resume { get; set; }

        /// <summary>
        /// 资源详情标题
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 年
        /// </summary>
        public int year { get; set; }

        /// <summary>
        /// 主要创建人
        /// </summary>
        public string ex_zycj { get; set; }

        /// <summary>
        /// 电子文件类型
        /// </summary>
        public string dzwjlx { get; set; }

        /// <summary>
        /// 电子文件类型名称
        /// </summary>
        public string dzwjlx_name { get; set; }

        /// <summary>
        /// 资源类型
        /// </summary>
        public string zylx { get; set; }

        /// <summary>
        /// 资源类型名称
        /// </summary>
        public string zylx_name { get; set; }

        public string yhlx { get; set; }

        /// <summary>
        /// 媒体格式类型
        /// </summary>
        public string mtgslx { get; set; }

        /// <summary>
        /// 资源源ID
        /// </summary>
        public string source_id { get; set; }

        public object source_pid { get; set; }

        /// <summary>
        /// 资源源应用
        /// </summary>
        public string source_app { get; set; }

        /// <summary>
        /// 资源源批次ID
        /// </summary>
        public string source_batch { get; set; }

        /// <summary>
        /// 资源源系统
        /// </summary>
        public string source_handler { get; set; }

        /// <summary>
        /// 资源路径目录码
        /// </summary>
        public string ori_tree_code { get; set; }

        /// <summary>
        /// 资源路径目录
        /// </summary>
        public string ori_tree_name { get; set; }

        /// <summary>
        /// 资源路径目录位置
        /// </summary>
        public string ori_tree_pos { get; set; }


        /// <summary>
        /// 资源目录目录码
        /// </summary>
        public string s_edu_code { get; set; }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string file_path { get; set; }

        /// <summary>
        /// 文件格式
        /// </summary>
        public string file_format { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public int file_size { get; set; }

        /// <summary>
        /// 文件MD5值
        /// </summary>
        public string file_md5 { get; set; }

        /// <summary>
        /// 文件加密类型
        /// </summary>
        public string file_ecry_type { get; set; }

        /// <summary>
        /// 资源备份标记位
        /// </summary>
        public int s_bak_flag { get; set; }


        public int pic_pre_sum { get; set; }

        public int pic_thumb_state { get; set; }

        public int s_state { get; set; }

        public string s_creator { get; set; }

        public string s_creator_name { get; set; }

        public string s_create_time { get; set; }

        public string s_modifier { get; set; }

        public string s_modifier_name { get; set; }

        public string s_modify_time { get; set; }

        /// <summary>
        /// 下载次数
        /// </summary>
        public int down_numb { get; set; }

        /// <summary>
        /// 分值
        /// </summary>
        public int score { get; set; }

        /// <summary>
        /// 链接样式
        /// </summary>
        public int ex_linktype { get; set; }

        /// <summary>
        /// 链接颜色
        /// </summary>
        public int ex_linkcolor { get; set; }

        /// <summary>
        /// 链接排序
        /// </summary>
        public int ex_linksort { get; set; }

        public object ex1 { get; set; }

        public object ex2 { get; set; }

        public object ex3 { get; set; }

        public object ex4 { get; set; }

        public object ex5 { get; set; }

        public string ex_turnpage { get; set; }

        public int ex_gallery { get; set; }

        public string ex_zynrlx { get; set; }

        public string ex_zynrlx_name { get; set; }

        public string ex_rely { get; set; }

        public string ex_content_version { get; set; }

        public string tb_id { get; set; }

        /// <summary>
        /// 跳转内容
        /// </summary>
        public object jump_page { get; set; }

        /// <summary>
        /// 资源设置
        /// </summary>
        public object res_setting { get; set; }

        public object relation_resinfo { get; set; }

        public object measure_resinfo { get; set; }

        public object res_group { get; set; }

        /// <summary>
        /// 浏览次数
        /// </summary>
        public int view_numb { get; set; }

        public object ex_jxsx { get; set; }

        /// <summary>
        /// 页
        /// </summary>
        public object ex_page { get; set; }

        /// <summary>
        /// 位置描述
        /// </summary>
        public object ex_pos_description { get; set; }

        public object ex_limit_plat { get; set; }

        /// <summary>
        /// 来源
        /// </summary>
        public object ex_from { get; set; }

        /// <summary>
        /// 资源类型
        /// </summary>
        public string res_type { get; set; }

        public string file_path_d { get; set; }

        /// <summary>
        /// 资源缩略图
        /// </summary>
        public string thumb_url { get; set; }

        /// <summary>
        /// 预览地址
        /// </summary>
        public string prev_url { get; set; }

        /// <summary>
        /// 资源缩略图列表
        /// </summary>
        public Images_Url[] images_url { get; set; }

        /// <summary>
        /// h5离线包的地址
        /// </summary>
        public string h5_oss_url { get; set; }

        /// <summary>
        /// yozo的encode地址
        /// </summary>
        public string yozo_encode_path { get; set; }

        /// <summary>
        /// yozo的decode地址
        /// </summary>
        public string yozo_decode_path { get; set; }

        /// <summary>
        /// H5的页数
        /// </summary>
        public int h5_page_num { get; set; }

        public int offline_status { get; set; }
    }

}
