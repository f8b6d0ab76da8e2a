using System.Collections.Generic;
using System.Diagnostics;

namespace Seal.General
{
    public abstract class ProductDetail
    {
        /// <summary>
        /// Protected storage open to subclasses; the base class never reads it and reaches version
        /// data only through getFileVersionInfo.
        /// </summary>
        protected FileVersionInfo _fileVersionInfo;

        protected abstract string getOemKey();
        protected abstract string getProductKey();
        protected abstract FileVersionInfo getFileVersionInfo();
        protected abstract string getProductNickname();
        public abstract int getSettingsVersion();

        /// <summary>
        /// メーカー コード
        /// </summary>
        public string OemKey
        {
            get { return getOemKey(); }
        }

        /// <summary>
        /// 製品名
        /// </summary>
        public string ProductKey
        {
            get { return getProductKey(); }
        }

        protected FileVersionInfo ProductFileVersionInfo
        {
            get { return getFileVersionInfo(); }
        }

        /// <summary>
        /// 製品名(短縮)
        /// </summary>
        public string ProductNickname
        {
            get { return getProductNickname(); }
        }

        /// <summary>
        /// ファイルの説明
        /// </summary>
        public string ProductTitle
        {
            get { return getProductTitle(); }
        }

        /// <summary>
        /// ファイルのコメント
        /// </summary>
        public string ProductDescription
        {
            get { return getProductDescription(); }
        }

        /// <summary>
        /// コピーライト
        /// </summary>
        public string ProductCopyright
        {
            get { return getProductCopyright(); }
        }

        public int SettingsVersion
        {
            get { return getSettingsVersion(); }
        }

        /// <summary>
        /// 製品が依存する外部製品
        /// </summary>
        public List<ExternallyProduct> ExternallyProducts { get; protected set; }

        /// <param name="externally_products">製品が依存する外部製品</param>
        public ProductDetail(List<ExternallyProduct> externally_products = null)
        {
            // The list itself is copied, so later changes to the caller's list do not show here,
            // but the elements are shared. A null argument leaves the property null, not empty.
            ExternallyProducts = (externally_products != null) ? new List<ExternallyProduct>(externally_products) : null;
        }

        private string getProductTitle()
        {
            return ProductFileVersionInfo.FileDescription;
        }

        private string getProductDescription()
        {
            return ProductFileVersionInfo.Comments;
        }

        private string getProductCopyright()
        {
            return ProductFileVersionInfo.LegalCopyright;
        }

        /// <summary>
        /// URL - メーカーのURLを返します。
        /// </summary>
        public virtual string getCompanyUrl()
        {
            return "https://vendor.example/";
        }

        /// <summary>
        /// URL - マニュアルのURLを返します。
        /// </summary>
        public virtual string getCompanyDocumentUrl()
        {
            return "https://document.vendor.example/";
        }

        private string getProductNode()
        {
            // Only spaces are removed, e.g. a nickname "Seal Tool" gives the segment "SealTool"; a
            // null nickname throws here.
            return ProductNickname.Replace(" ", "");
        }

        /// <summary>
        /// URL - ライセンスについてのURLを返します。
        /// </summary>
        public virtual string getUrlAboutLicense()
        {
            var node = getProductNode();
            // The parts are joined without a separator, so getCompanyUrl must end with a slash;
            // overriding it moves all three derived URLs at once.
            return getCompanyUrl() + "mdse/" + node + "/license.html";
        }

        /// <summary>
        /// URL - ライセンスの申請のURLを返します。
        /// </summary>
        public virtual string getUrlRequestLicense()
        {
            var node = getProductNode();
            return getCompanyUrl() + "mdse/" + node + "/order.html";
        }

        /// <summary>
        /// URL - ヘルプのURLを返します。
        /// </summary>
        public virtual string getUrlHelp()
        {
            var node = getProductNode();
            return getCompanyUrl() + "products/" + node + "/help/index.html";
        }
    }
}
