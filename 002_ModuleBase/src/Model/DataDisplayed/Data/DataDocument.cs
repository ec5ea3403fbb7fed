/*
 * Represents a document file, or a group of documents, for display, with a file name, a document
 * kind and the type label and icon that go with that kind. Setting DocumentType looks up the
 * matching localized label and image. Setting FileName fills FileExtensions and ToolTip from it.
 * GetDocumentType maps a file name's extension to a DocumentType that callers can assign. Search
 * matches on file name and filters cached children into Child. GetSelectedItem either collects
 * checked children up to a limit or returns the document's own data, depending on IsAsChildren.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Project.Enums.Data;
using Resource.Utilities;

namespace Module.Base.Model.DataDisplayed.Data
{
    /// <summary>
    /// 文档数据
    /// </summary>
    public class DataDocument : DataFileBase
    {
        /// <summary>
        /// 图标
        /// </summary>
        public ImageSource Icon { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 提示信息
        /// </summary>
        public string ToolTip { get; set; }
        /// <summary>
        /// 包含项
        /// </summary>
        public int ItemCount { get; set; }

        private DocumentType documentType;

        /// <summary>
        /// 文档类型
        /// </summary>
        public DocumentType DocumentType
        {
            get { return documentType; }
            set
            {
                // Each assignment rebuilds DocumentTypeString and DocumentTypeImage, so those two
                // always match the kind set last.
                documentType = value;
                SetDocumentName();
            }
        }

        private string fileName;

        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set
            {
                // GetExtension keeps the original case, so "Report.DOCX" gives "DOCX". A name
                // without an extension gives an empty string, and a null name leaves
                // FileExtensions null.
                FileExtensions = System.IO.Path.GetExtension(value)?.Replace(".", "");
                fileName = value;
                ToolTip = value;
            }
        }

        /// <summary>
        /// 文件类型字符串信息
        /// </summary>
        public string DocumentTypeString { get; private set; }
        /// <summary>
        /// 文件类型图片
        /// </summary>
        public ImageSource DocumentTypeImage { get; private set; }

        public DataDocument()
        {
            //构造时数据类型为文档
            ItemType = DataCategory.Documents;
            //如果是文档则显示文件名称
            IsShowFileName = true;
        }

        /// <summary>
        /// 设置文档类型命名信息
        /// </summary>
        private void SetDocumentName()
        {
            string categoryKey;
            string imageKey;

            switch (this.DocumentType)
            {
                case DocumentType.World:
                    categoryKey = "Data_Category_World";
                    imageKey = "IMG_Data_FileType_World";
                    break;
                case DocumentType.Excel:
                    categoryKey = "Data_Category_Excel";
                    imageKey = "IMG_Data_FileType_Excel";
                    break;
                case DocumentType.PPT:
                    categoryKey = "Data_Category_PPT";
                    imageKey = "IMG_Data_FileType_PPT";
                    break;
                case DocumentType.TXT:
                    categoryKey = "Data_Category_TXT";
                    imageKey = "IMG_Data_FileType_TXT";
                    break;
                // Any other kind, including Unknown, falls back to the unknown-type label and icon
                // keys.
                default:
                    categoryKey = "Call_Log_Type_Call_Unknow";
                    imageKey = "IMG_Data_FileType_Icon_Unkown";
                    break;
            }
            DocumentTypeImage = ResourceManager.GetImageSourceValue(imageKey);
            DocumentTypeString = ResourceManager.GetResourceValue(categoryKey);
        }

        /// <summary>
        /// 根据文件名称获取文档类型
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static DocumentType GetDocumentType(string fileName)
        {
            DocumentType _DocumentType = DocumentType.Unknown;
            // The extension is lowercased and stripped of its dot, so "Budget.XLSX" matches "xlsx"
            // and yields Excel. A null name, or one without an extension, falls to default.
            switch (System.IO.Path.GetExtension(fileName)?.Replace(".", "")?.ToLower())
            {
                // pdf gets no kind of its own and keeps the Unknown value set above.
                case "pdf":
                    break;
                case "doc":
                case "docx":
                case "docm":
                case "dot":
                case "dotx":
                case "dotm":
                    _DocumentType = DocumentType.World;
                    break;
                case "xls":
                case "xlsx":
                case "xlsm":
                case "xlsb":
                case "xlt":
                case "xlts":
                case "xltm":
                    _DocumentType = DocumentType.Excel;
                    break;
                case "ppt":
                case "pptx":
                case "pptm":
                case "pot":
                case "potx":
                case "potm":
                case "pps":
                case "ppsx":
                case "ppsm":
                    _DocumentType = DocumentType.PPT;
                    break;
                case "txt":
                    _DocumentType = DocumentType.TXT;
                    break;
                default:
                    _DocumentType = DocumentType.Unknown;
                    break;
            }
            return _DocumentType;
        }

        /// <summary>
        /// 不区分大小写匹配数据
        /// </summary>
        /// <param name="searchText">搜索关键字</param>
        protected override void OnSearchData(string searchText)
        {
            //搜索子数据
            foreach (DataItemBase item in _cacheChild)
            {
                // This is the same child filter as in the other data types: keep a child that
                // matches, or one whose own search left it with children.
                if (item.IsMatchSearch(searchText))
                {
                    Child.Add(item);
                }
                else
                {
                    item.SearchData(searchText);
                    if (item.Child.Count > 0)
                    {
                        Child.Add(item);
                    }
                }
            }
            base.OnSearchData(searchText);
        }

        /// <summary>
        /// 不区分大小写模糊查询信息
        /// </summary>
        /// <param name="searchText"></param>
        /// <returns></returns>
        public override bool IsMatchSearch(string searchText)
        {
            searchText = searchText.ToLower();
            // Only FileName is searched, case-insensitively; a null name never matches.
            return FileName?.ToLower().Contains(searchText) ?? false;
        }

        /// <summary>
        /// 获取选中需要保存和恢复的数据集
        /// </summary>
        /// <param name="isDeleted">是否已经删除</param>
        /// <param name="limitCount">限制获取数量 -1 获取全部</param>
        /// <returns></returns>
        public override List<object> GetSelectedItem(bool isDeleted, int limitCount = -1)
        {
            // availableCount counts down only for eligible children, so unchecked children, or
            // ones rejected by the deleted rule, do not use it up.
            int availableCount = limitCount;
            List<object> list = new List<object>();
            //是否有子项
            if (!IsAsChildren)
            {
                //如果不存在子项则使用父项数据下子项为空case
                List<DataItemBase> childList = _cacheChild ?? Child.ToList();
                // _cacheChild is preferred, so children hidden by a search are still taken. A
                // negative limitCount takes all eligible children.
                foreach (var child in childList)
                {
                    if (child.IsChecked == true)
                    {
                        //如果是已删除，则判断该数据是否已经删除
                        if (isDeleted && child.IsDeleted || !isDeleted)
                        {
                            //如果限制数量为负数则获取该分类下所有数据
                            if (limitCount >= 0)
                            {
                                //判断可用数据是否小于0
                                if (availableCount-- <= 0)
                                    break;//退出循环
                            }
                            // With limitCount 2, the first eligible child tests 2 and leaves 1,
                            // the second tests 1 and leaves 0, and the third tests 0 and ends the
                            // loop, so at most two are added. A limitCount of 0 adds none.
                            list.Add(child.OriginalData);
                        }
                    }
                }
            }
            else
            {
                // A document with IsAsChildren set stands for itself and returns its own
                // OriginalData under the same checked and deleted rule.
                if (IsChecked == true)
                {
                    //如果是已删除，则判断该数据是否已经删除
                    if (isDeleted && IsDeleted || !isDeleted)
                    {
                        list.Add(OriginalData);
                    }
                }
            }
            return list;
        }
    }
}
