/*
 * Declares three plain value types that carry data: a file attachment record holding its bytes, a
 * group of four float values, and a mail setup record whose fields sit at fixed byte offsets and
 * hold Unicode strings.
 */
using System.Runtime.InteropServices;

namespace SelsaRo.U8.HR.Performance.Web.BL
{
    public struct AttachedFile
    {
        public string SubId;
        public string ModuleId;
        public string RecordId;
        public string FileName;
        public string Description;
        public byte[] Content;
    }

    public struct Power
    {
        public float TopIndexPower;
        public float indexPower;
        public float relationPower;
        public float checkerPower;
    }

    /// <summary>
    /// Each field's position comes from its FieldOffset, not from its order in the source, so
    /// adding or moving a field needs an offset that overlaps no other field.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, CharSet=CharSet.Unicode)]
    public struct PSETUPINFO
    {
        [FieldOffset(0)]
        public int bSetup;

        [FieldOffset(4)]
        public string sPop3;

        [FieldOffset(68)]
        public string sSmtp;

        [FieldOffset(132)]
        public int nPop3Port;

        [FieldOffset(136)]
        public int nSmtpPort;

        [FieldOffset(140)]
        public string sMailUser;

        [FieldOffset(172)]
        public string sMailPassword;

        [FieldOffset(204)]
        public string sPostUser;

        [FieldOffset(236)]
        public string sPostPath;
    }
}
