/*
 * Turns a count of units since a fixed base date into a DateTime. The constructor stores the base
 * fields and the number of units per second. set converts t units to ticks and adds them to the
 * base, and get and toString then read the result, so set must be called first.
 */
using System;

namespace jp.sytelio.free.tugame
{
    public class TUDate
    {

        int m_iUnit;
        DateTime m_dt;
        string m_sFormat;

        int m_iYear;
        int m_iMonth;
        int m_iDay;
        int m_iHour;
        int m_iMinute;
        int m_iSecond;

        public TUDate(int unit, int year, int month, int day, int hour, int minute, int second)
        {
            m_iUnit = unit;
            m_iYear = year;
            m_iMonth = month;
            m_iDay = day;
            m_iHour = hour;
            m_iMinute = minute;
            m_iSecond = second;
        }

        public int get(int field) {
            // Fields 0 to 5 select year, month, day, hour, minute and second; any other value
            // gives milliseconds.
            return (field == 0) ? m_dt.Year :
                    ((field == 1) ? m_dt.Month :
                    ((field == 2) ? m_dt.Day :
                    ((field == 3) ? m_dt.Hour :
                    ((field == 4) ? m_dt.Minute :
                    ((field == 5) ? m_dt.Second : m_dt.Millisecond)))));
        }

        public TUDate set(long t) {
    	    // A tick is 100 ns, so a second is 10,000,000 ticks; with unit 1000, t 1500 adds
    	    // 15,000,000 ticks, or 1.5 s.
    	    m_dt = new DateTime(m_iYear,m_iMonth,m_iDay,m_iHour,m_iMinute,m_iSecond).AddTicks(t * 10000000 / m_iUnit);
    	    return this;
        }

        public void setFormat(string s) {
    	    m_sFormat = s;
        }

        public string toString() {
    	    return m_dt.ToString(m_sFormat);
        }

    }
}
