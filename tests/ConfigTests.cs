/*
 * Checks that ZeBus_PInvoke.GetConfigData reads one INI section into a tagZMIR_ConfigData. Section
 * and key names match regardless of case, padding is trimmed, comment lines are skipped, and keys
 * that are absent or don't parse take their defaults.
 */
using System.IO;
using RENBEMEX.Zeus.ZeBusWrapper;
using Xunit;

namespace ZeusTests
{
    public class ConfigTests
    {
        [Fact]
        public void GetConfigDataReadsTheSectionAndDefaultsMissingKeys()
        {
            string ini = Path.GetTempFileName();
            // PORT=1 under [Other] and the commented PORT=2 must both be ignored. MOD=x doesn't
            // parse, so m_uiMod keeps its default of 1, and every key not written here must come
            // back with the default asserted below.
            File.WriteAllText(ini, "[Other]\nPORT=1\n[server]\n; PORT=2\ncomm_type = 2\n  Port=15500 \nSERVER_ADD = 127.0.0.1\nMOD=x\nIMPL_TYPE=3\n");
            tagZMIR_ConfigData c = ZeBus_PInvoke.GetConfigData(ini, "SERVER");
            Assert.Equal(COMMTYPE.SERVER, c.m_eCommtype);
            Assert.Equal(15500, c.m_iPortNo);
            Assert.Equal("127.0.0.1", c.m_strServerAdd);
            Assert.Equal(IMPLEMENTATION_TYPE.ONESHOT_IMPL, c.m_eImplementationType);
            Assert.Equal(1u, c.m_uiMod);
            Assert.Equal(COMMCHNNEL.TCPCOMM, c.m_eCommChanel);
            Assert.Equal(CONCURRENCY_STRATEGY_TYPE.THREAD_PER_CONNECTION_CONCURRENCY_STRATEGY, c.m_eConcurrencyStrategy);
            Assert.Equal(COMPRESSION_TYPE.cZ_NONE, c.m_eCompressionType);
            Assert.Equal("239.239.1.2", c.m_strSourceAdd);
            Assert.Equal(3, c.m_iPriority);
            Assert.Equal(-1, c.m_priv_activityLogtype);
            // With no file, the comm type falls back to CLIENT.
            Assert.Equal(COMMTYPE.CLIENT, ZeBus_PInvoke.GetConfigData(ini + ".missing", "SERVER").m_eCommtype);
        }
    }
}
