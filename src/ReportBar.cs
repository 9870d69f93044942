/*
 * A small always-available bar whose report button sends logs and whose close button hides the
 * bar, both through BaseMM.report.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using mygui2;


class ReportBar : MyPanel2
{
    public ReportBar()
        : base("report_bar", false, 3000)
    {
        _depth = 8000;
        _show_mode = ShowMode.None;
        _hide_when_leave_scene = false;
    }


    /// <summary>
    /// Ids other than the two button names are ignored.
    /// </summary>
    protected override void OnClick(string id)
    {
        switch (id)
        {
            case "btn_report":
                {
                   BaseMM.report.ReportLogs();
                }
                break;
            case "btn_close":
                {
                    BaseMM.report.ShowReportBar(false);
                }
                break;
        }
    }
}
