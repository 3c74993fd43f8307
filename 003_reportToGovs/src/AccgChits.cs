using Newtonsoft.Json;
using System;
using System.Security.Cryptography;

namespace reportToGovs {
    // 회계전표
    class AccgChit : ICloneable {
        /// <summary>
        /// All fields are strings, including flags, dates and amounts, so callers must parse them
        /// before doing any arithmetic or comparison.
        /// </summary>
        public string IsChecked;
        public string chitSn;
        public string chitSortTmprOrdr;
        public string prufNo;
        public string chitDe;
        public string AccountSerialNo;
        public string AccountName;            
        public string accgIppSecd;
        public string chitAmt;
        public string RecordDate;
        public string chitMemo;
        public string chitRm;
        public string inputPrgmNm;
        public string SubsidyFlag;
        public string DonorSampleFlag;
        public string sbsdExclRprtAt;
        public string SalaryCreatedFlag;
        public string SettlementCode;
        public string BusinessSerialNo;
        public string BusinessName;
        public string BusinessContractSerialNo;
        public string ContractorName;
        public string prufCrdCnt;
        public string prufImgFileCnt;
        public string prrpTypeCd;
        public string mrgChitAt;
        public string ccctIsuChitSn;
        public string RevolvingFundAccountSerialNo;
        public string CcnSerialNo;             
        public string CcnName;
        public string kwanAccgNm;
        public string hangAccgNm;
        public string GroupAccountName;
        public string semokAccgNm;
        public string accgLvlSecd;
        public string BusinessCategory;
        public string BusinessRegistrationNo;
        public string RepresentativeName;
        public string BusinessAddress;

        /// <summary>
        /// MemberwiseClone copies every field by value. Since every field here is a string, which
        /// is immutable, a clone can be edited without affecting the source record; adding a
        /// mutable field would make the clones share it.
        /// </summary>
        public object Clone() {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// Code and CodeName are a value and its display text; GroupCode groups the codes together.
    /// </summary>
    class AccountSettlementCode : ICloneable {
        public string Code;
        public string CodeName;
        public string cdSortOrdr;
        public string etcFieldVal1;
        public string etcFieldVal2;
        public string GroupCode;

        /// <summary>
        /// This is a shallow copy and is independent only while every field stays a string.
        /// </summary>
        public object Clone() {
            return MemberwiseClone();
        }
    }
    /// <summary>
    /// This record holds transaction fields first, then the fields of the voucher it is linked to,
    /// joined on chitSn.
    /// </summary>
    class AccgCcnDlngChit : ICloneable {
        public string CcnDealSerialNo;
        public string CcnDealCampaignSerialNo;
        public string CcnTransactionDate;
        public string ippSecd;
        public string TransactionAmount;
        public string ReceiptAmount;
        public string dfryAmt;
        public string ccnBlce;
        public string dlngMemo;
        public string copyChkAt;
        public string ndtdChitAt;
        public string sortOrdr;

        public string chitSn;
        public string AccountSerialNo;
        public string AccountName;
        public string chitAmt;
        /// <summary>
        /// PartialAmount is kept next to chitAmt as a separate string; nothing here ties the two
        /// values together.
        /// </summary>
        public string PartialAmount;
        public string chitSortTmprOrdr;
        public string prufNo;
        public string accgIppSecd;
        public string chitMemo;
        public string editChitMemo;
        public string chitRm;
        public string SubsidyFlag;
        public string DonorSampleFlag;
        public string sbsdExclRprtAt;
        public string RevolvingFundAccountSerialNo;
        public string SettlementCode;
        public string BusinessSerialNo;
        public string BusinessContractSerialNo;

        public object Clone() {
            return MemberwiseClone();
        }
    }
}
