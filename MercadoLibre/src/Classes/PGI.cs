/*
 * Carries ten string values as public properties. Each property is a plain read and write of a
 * private backing field, with no checks or conversion.
 */
namespace MercadoLibre.Classes
{
    public class PGI
    {
        /// <summary>
        /// The fields start as null and stay null until set. Since the properties are public,
        /// JavaScriptSerializer writes them under their property names, such as PC and PN.
        /// </summary>
        private string _PC;
        private string _PN;
        private string _P;
        private string _SQ;
        private string _BM;
        private string _PL;
        private string _SN;
        private string _CN;
        private string _SID;
        private string _CID;

        public string PC
        {
            get { return _PC; }
            set { _PC = value; }
        }
        public string PN
        {
            get { return _PN; }
            set { _PN = value; }
        }
        public string P
        {
            get { return _P; }
            set { _P = value; }
        }
        public string SQ
        {
            get { return _SQ; }
            set { _SQ = value; }
        }
        public string BM
        {
            get { return _BM; }
            set { _BM = value; }
        }
        public string PL
        {
            get { return _PL; }
            set { _PL = value; }
        }
        public string SN
        {
            get { return _SN; }
            set { _SN = value; }
        }
        public string CN
        {
            get { return _CN; }
            set { _CN = value; }
        }
        public string SID
        {
            get { return _SID; }
            set { _SID = value; }
        }
        public string CID
        {
            get { return _CID; }
            set { _CID = value; }
        }
    }
}
