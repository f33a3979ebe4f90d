/*
 * Renders two kinds of fixed-height lists into UpdatePanel1 as a flat run of labels, buttons and
 * images, with a zero-size panel added after each row's cells. show_agents_in_queue reads the
 * colleagues who share the current user's queues and works out a status text for each. It shows
 * the window of rows chosen by page_window, then calls create_empty_gebruikersrows to pad the list
 * to the row count and add the scroll footer. create_wachtenden loads queue settings through a
 * stored procedure and picks the queue whose id is in subfuncinfo. It draws one of two pages of
 * selectable options, with the page chosen from wheelsum1 or the stored setting. The row count
 * comes from get_urlrows and falls back to 7 when that throws or returns less than 5; the footer
 * writes a scroll code into wheelenable.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class uservg : System.Web.UI.Page
{
    /// <summary>
    /// Pads a users list to its full height and then adds the footer: a thin coloured strip, an up
    /// arrow, a counter label and a down arrow. numrows is how many blank rows to add, rowcount is
    /// the list height, scrollup and scrolldown pick which arrows are clickable, and itemnumber is
    /// both the counter text and the switch between the arrow and arrowdn style sets.
    /// </summary>
    public void create_empty_gebruikersrows(int numrows,bool scrollup,bool scrolldown,
      long itemnumber,int rowcount)
    {
      int i;
      // i is the 1-based display row, so the blanks continue the stripes of the data rows above
      // them. For example, rowcount 7 and numrows 4 gives i = 4..7, which fills display rows 4 to
      // 7 after three data rows.
      if (numrows>0)
        for (i=rowcount+1-numrows;i<=rowcount;i++)
        { Label gebruileftlb1=new Label();
          gebruileftlb1.Text="";
          gebruileftlb1.EnableViewState=false;
          // Even row numbers get backcoloreven and odd ones backcoloroneven, so the first row on
          // screen (i = 1) is oneven, the same as the first data row in show_agents_in_queue.
          if (i% 2==0)
            gebruileftlb1.CssClass="leftblock , height18 , width153 , colorwhite , backcoloreven , colorwhitel";
          else
            gebruileftlb1.CssClass="leftblock , height18 , width153 , colorwhite , backcoloroneven , colorwhitel";
          UpdatePanel1.ContentTemplateContainer.Controls.Add(gebruileftlb1);

          Label gebrunormallb1=new Label();
          gebrunormallb1.Text="";
          gebrunormallb1.EnableViewState=false;
          if (i% 2==0)
            gebrunormallb1.CssClass="normalblock , height18 , width72 , colorwhite , backcoloreven , colorwhite";
          else
            gebrunormallb1.CssClass="normalblock , height18 , width72 , colorwhite , backcoloroneven , colorwhite";
          UpdatePanel1.ContentTemplateContainer.Controls.Add(gebrunormallb1);

          Label gebrunormal2lb2=new Label();
          gebrunormal2lb2.Text="";
          gebrunormal2lb2.EnableViewState=false;
          if (i% 2==0)
            gebrunormal2lb2.CssClass="normalblock , height18 , width153 , colorwhite , backcoloreven , colorwhite";
          else
            gebrunormal2lb2.CssClass="normalblock , height18 , width153 , colorwhite , backcoloroneven , colorwhite";
          UpdatePanel1.ContentTemplateContainer.Controls.Add(gebrunormal2lb2);

          // This zero-size panel follows the three cells of each blank row, as it does after every
          // data and header row.
          Panel gebrportp1=new Panel();
          gebrportp1.CssClass="bothblock , height0 , width0";
          gebrportp1.EnableViewState=false;
          UpdatePanel1.ContentTemplateContainer.Controls.Add(gebrportp1);
        }

      // The footer strip colour shows the scroll state: noscroll when neither direction is
      // possible, scrolldown whenever scrolldown is true (even if scrollup is also true), and
      // noscrolldown when only scrollup is true.
      Label lb1=new Label();
      lb1.Text="";
      lb1.EnableViewState=false;
      if (!scrollup & !scrolldown)
        lb1.CssClass="leftblock , height3 , width153 ,  backcolornoscroll , colorwhitel";
      else if (scrolldown)
        lb1.CssClass="leftblock , height3 , width153 ,  backcolorscrolldown , colorwhitel";
      else
        lb1.CssClass="leftblock , height3 , width153 ,  backcolornoscrolldown , colorwhitel";
      UpdatePanel1.ContentTemplateContainer.Controls.Add(lb1);

      Label lb12=new Label();
      lb12.Text="";
      lb12.EnableViewState=false;
      if (!scrollup && !scrolldown)
        lb12.CssClass="normalblock , height3 , width72 ,  backcolornoscroll , colorwhitel";
      else if (scrolldown)
        lb12.CssClass="normalblock , height3 , width72 , backcolorscrolldown , colorwhitel";
      else
        lb12.CssClass="normalblock , height3 , width72 ,  backcolornoscrolldown , colorwhitel";
      UpdatePanel1.ContentTemplateContainer.Controls.Add(lb12);

      Label lb13=new Label();
      lb13.Text="";
      lb13.EnableViewState=false;
      if (!scrollup && !scrolldown)
        lb13.CssClass="normalblock , height3 , width153 ,  backcolornoscroll , colorwhitel";
      else if (scrolldown)
        lb13.CssClass="normalblock , height3 , width153 ,  backcolorscrolldown , colorwhitel";
      else
        lb13.CssClass="normalblock , height3 , width153 ,  backcolornoscrolldown , colorwhitel";
      UpdatePanel1.ContentTemplateContainer.Controls.Add(lb13);

      Panel p1=new Panel();
      p1.CssClass="bothblock , height0 , width0";
      p1.EnableViewState=false;
      UpdatePanel1.ContentTemplateContainer.Controls.Add(p1);

      // Leading spacer for the arrow row. Like the arrows and counter below, it takes the arrow*
      // classes for a count under 10 and the arrowdn* classes from 10 up.
      Label lb14=new Label();
      lb14.Text="";
      lb14.EnableViewState=false;
      if (itemnumber<10)
        lb14.CssClass="leftblock , height6 , arrow0 , colorwhite , backcolorwhite , colorwhitel";
      else
        lb14.CssClass="leftblock , height6 , arrowdn0 , colorwhite , backcolorwhite , colorwhitel";
      UpdatePanel1.ContentTemplateContainer.Controls.Add(lb14);
      // With scrollup false the up arrow is a plain Image that cannot post back. Only when
      // scrollup is true is it an ImageButton with the id "omhoog" and a client click handler.
      if (!scrollup)
      { Image im1=new Image();
        // Inside this branch scrollup is false, so the result is the NEUTRAAL image when
        // scrolldown is also false, and the UIT image otherwise.
        if (!scrollup & !scrolldown)
          im1.ImageUrl="images\\Omhoog_NEUTRAAL_500.png";
        else if (!scrollup)
          im1.ImageUrl="images\\Omhoog_UIT_500.png";
        else
          im1.ImageUrl="images\\Omhoog_AAN_500.png";
        if (itemnumber<10)
          im1.CssClass="normalblocknomargin , height8 , arrow1 , colorwhite , backcolorwhite , colorwhite";
        else
          im1.CssClass="normalblocknomargin , height8 , arrowdn1 , colorwhite , backcolorwhite , colorwhite";
        UpdatePanel1.ContentTemplateContainer.Controls.Add(im1);
      }
      else
      { ImageButton ib1=new ImageButton();
        ib1.ID="omhoog";
        // Inside this branch scrollup is true, so the AAN image is the one that gets used.
        if (!scrollup && !scrolldown)
          ib1.ImageUrl="images\\Omhoog_NEUTRAAL_500.png";
        else if (!scrollup)
          ib1.ImageUrl="images\\Omhoog_UIT_500.png";
        else
          ib1.ImageUrl="images\\Omhoog_AAN_500.png";
        if (itemnumber<10)
          ib1.CssClass="normalblocknomargin , height8 , arrow1 , colorwhite , backcolorwhite , colorwhite";
        else
          ib1.CssClass="normalblocknomargin , height8 , arrowdn1 , colorwhite , backcolorwhite , colorwhite";
        // The onclick returns whatever scrollfunc(1) returns, so the client script decides whether
        // the image button's postback goes ahead; a false result cancels it.
        ib1.Attributes.Add("onclick","return scrollfunc(1);");
       UpdatePanel1.ContentTemplateContainer.Controls.Add(ib1);
      }

      Label lb16=new Label();
      // A negative itemnumber leaves the counter blank instead of printing a minus sign.
      if (itemnumber>=0)
        lb16.Text=Convert.ToString(itemnumber);
      else
        lb16.Text="";
      lb16.EnableViewState=false;
      if (itemnumber<10)
        lb16.CssClass="normalblocknomargin , height18 , arrow2 ,  backcolorwhite , colorletter";
      else
        lb16.CssClass="normalblocknomargin , height18 , arrowdn2 ,  backcolorwhite , colorletter";
      UpdatePanel1.ContentTemplateContainer.Controls.Add(lb16);

      // Mirrors the up arrow: an inert Image unless scrolldown is true, in which case it is the
      // ImageButton "omlaag", which calls scrollfunc(2).
      if (!scrolldown)
      { Image im2=new Image();
        if (!scrolldown && !scrollup)
          im2.ImageUrl="images\\Omlaag_NEUTRAAL_500.png";
        else if (!scrolldown)
          im2.ImageUrl="images\\Omlaag_UIT_500.png";
        else
          im2.ImageUrl="images\\Omlaag_AAN_500.png";
        if (itemnumber<10)
          im2.CssClass="normalblocknomargin , height8 , arrow3 , colorwhite , backcolorwhite , colorwhite";
        else
          im2.CssClass="normalblocknomargin , height8 , arrowdn3 , colorwhite , backcolorwhite , colorwhite";
        UpdatePanel1.ContentTemplateContainer.Controls.Add(im2);
      }
      else
      { ImageButton ib2=new ImageButton();
        ib2.ID="omlaag";
        if (!scrolldown && !scrollup)
          ib2.ImageUrl="images\\Omlaag_NEUTRAAL_500.png";
        else if (!scrolldown)
          ib2.ImageUrl="images\\Omlaag_UIT_500.png";
        else
          ib2.ImageUrl="images\\Omlaag_AAN_500.png";
        if (itemnumber<10)
          ib2.CssClass="normalblocknomargin , height8 , arrow3 , colorwhite , backcolorwhite , colorwhite";
        else
          ib2.CssClass="normalblocknomargin , height8 , arrowdn3 , colorwhite , backcolorwhite , colorwhite";
        ib2.Attributes.Add("onclick","return scrollfunc(2);");
        UpdatePanel1.ContentTemplateContainer.Controls.Add(ib2);
      }
      // wheelenable holds 1 for up only, 2 for down only and 3 for both. When neither direction is
      // possible, none of these branches runs and the control keeps whatever text it already had.
      if (scrollup && !scrolldown)
        wheelenable.Text="1";
      if (!scrollup && scrolldown)
        wheelenable.Text="2";
      if (scrollup && scrolldown)
        wheelenable.Text="3";
    }
    /// <summary>
    /// Builds the same blank rows, footer strip, arrows, counter and wheelenable code as
    /// create_empty_gebruikersrows, with the same parameters and the same class and image choices.
    /// </summary>
    public void create_empty_voorkeurtotrows(int numrows,bool scrollup,bool scrolldown,
      long itemnumber,int rowcount)
    {
      int i;
      // i runs from rowcount+1-numrows to rowcount, so the row stripes carry on from the rows
      // already drawn.
      if (numrows>0)
        for (i=rowcount+1-numrows;i<=rowcount;i++)
        { Label voorkeurleftlb1=new Label();
          voorkeurleftlb1.Text="";
          voorkeurleftlb1.EnableViewState=false;
          if (i% 2==0)
            voorkeurleftlb1.CssClass="leftblock , height18 , width153 , colorwhite , backcoloreven , colorwhitel";
          else
            voorkeurleftlb1.CssClass="leftblock , height18 , width153 , colorwhite , backcoloroneven , colorwhitel";
          UpdatePanel1.ContentTemplateContainer.Controls.Add(voorkeurleftlb1);

          Label voorkeurnormallb1=new Label();
          voorkeurnormallb1.Text="";
          voorkeurnormallb1.EnableViewState=false;
          if (i% 2==0)
            voorkeurnormallb1.CssClass="normalblock , height18 , width72 , colorwhite , backcoloreven , colorwhite";
          else
            voorkeurnormallb1.CssClass="normalblock , height18 , width72 , colorwhite , backcoloroneven , colorwhite";
          UpdatePanel1.ContentTemplateContainer.Controls.Add(voorkeurnormallb1);

          Label voorkeurnormallb2=new Label();
          voorkeurnormallb2.Text="";
          voorkeurnormallb2.EnableViewState=false;
          if (i% 2==0)
            voorkeurnormallb2.CssClass="normalblock , height18 , width153 , colorwhite , backcoloreven , colorwhite";
          else
            voorkeurnormallb2.CssClass="normalblock , height18 , width153 , colorwhite , backcoloroneven , colorwhite";
          UpdatePanel1.ContentTemplateContainer.Controls.Add(voorkeurnormallb2);

          Panel voorkeurportpanel2=new Panel();
          voorkeurportpanel2.CssClass="bothblock , height0 , width0";
          voorkeurportpanel2.EnableViewState=false;
          UpdatePanel1.ContentTemplateContainer.Controls.Add(voorkeurportpanel2);
        }

      Label lb1=new Label();
      lb1.Text="";
      lb1.EnableViewState=false;
      if (!scrollup && !scrolldown)
        lb1.CssClass="leftblock , height3 , width153 ,  backcolornoscroll , colorwhitel";
      else if (scrolldown)
        lb1.CssClass="leftblock , height3 , width153 ,  backcolorscrolldown , colorwhitel";
      else
        lb1.CssClass="leftblock , height3 , width153 ,  backcolornoscrolldown , colorwhitel";
      UpdatePanel1.ContentTemplateContainer.Controls.Add(lb1);

      Label lb12=new Label();
      lb12.Text="";
      lb12.EnableViewState=false;
      if (!scrollup && !scrolldown)
        lb12.CssClass="normalblock , height3 , width72 ,  backcolornoscroll , colorwhitel";
      else if (scrolldown)
        lb12.CssClass="normalblock , height3 , width72 , backcolorscrolldown , colorwhitel";
      else
        lb12.CssClass="normalblock , height3 , width72 ,  backcolornoscrolldown , colorwhitel";
      UpdatePanel1.ContentTemplateContainer.Controls.Add(lb12);

      Label lb13=new Label();
      lb13.Text="";
      lb13.EnableViewState=false;
      if (!scrollup && !scrolldown)
        lb13.CssClass="normalblock , height3 , width153 ,  backcolornoscroll , colorwhitel";
      else if (scrolldown)
        lb13.CssClass="normalblock , height3 , width153 ,  backcolorscrolldown , colorwhitel";
      else
        lb13.CssClass="normalblock , height3 , width153 ,  backcolornoscrolldown , colorwhitel";
      UpdatePanel1.ContentTemplateContainer.Controls.Add(lb13);

      Panel p1=new Panel();
      p1.CssClass="bothblock , height0 , width0";
      p1.EnableViewState=false;
      UpdatePanel1.ContentTemplateContainer.Controls.Add(p1);

      Label lb14=new Label();
      lb14.Text="";
      lb14.EnableViewState=false;
      if (itemnumber<10)
        lb14.CssClass="leftblock , height6 , arrow0 , colorwhite , backcolorwhite , colorwhitel";
      else
        lb14.CssClass="leftblock , height6 , arrowdn0 , colorwhite , backcolorwhite , colorwhitel";
      UpdatePanel1.ContentTemplateContainer.Controls.Add(lb14);
      // Clickable only when scrollup is true, the same as in the users variant, and the image
      // rules match it too.
      if (!scrollup)
      { Image im1=new Image();
        if (!scrollup && !scrolldown)
          im1.ImageUrl="images\\Omhoog_NEUTRAAL_500.png";
        else if (!scrollup)
          im1.ImageUrl="images\\Omhoog_UIT_500.png";
        else
          im1.ImageUrl="images\\Omhoog_AAN_500.png";
        if (itemnumber<10)
          im1.CssClass="normalblocknomargin , height8 , arrow1 , colorwhite , backcolorwhite , colorwhite";
        else
          im1.CssClass="normalblocknomargin , height8 , arrowdn1 , colorwhite , backcolorwhite , colorwhite";
        UpdatePanel1.ContentTemplateContainer.Controls.Add(im1);
      }
      else
      { ImageButton ib1=new ImageButton();
        ib1.ID="omhoog";
        if (!scrollup && !scrolldown)
          ib1.ImageUrl="images\\Omhoog_NEUTRAAL_500.png";
        else if (!scrollup)
          ib1.ImageUrl="images\\Omhoog_UIT_500.png";
        else
          ib1.ImageUrl="images\\Omhoog_AAN_500.png";
        if (itemnumber<10)
          ib1.CssClass="normalblocknomargin , height8 , arrow1 , colorwhite , backcolorwhite , colorwhite";
        else
          ib1.CssClass="normalblocknomargin , height8 , arrowdn1 , colorwhite , backcolorwhite , colorwhite";
        ib1.Attributes.Add("onclick","return scrollfunc(1);");
        UpdatePanel1.ContentTemplateContainer.Controls.Add(ib1);
      }

      Label lb15=new Label();
      if (itemnumber>=0)
        lb15.Text=Convert.ToString(itemnumber);
      else
        lb15.Text="";
      lb15.EnableViewState=false;
      if (itemnumber<10)
        lb15.CssClass="normalblocknomargin , height18 , arrow2 ,  backcolorwhite , colorletter";
      else
        lb15.CssClass="normalblocknomargin , height18 , arrowdn2 ,  backcolorwhite , colorletter";
      UpdatePanel1.ContentTemplateContainer.Controls.Add(lb15);

      if (!scrolldown)
      { Image im2=new Image();
        if (!scrolldown && !scrollup)
          im2.ImageUrl="images\\Omlaag_NEUTRAAL_500.png";
        else if (!scrolldown)
          im2.ImageUrl="images\\Omlaag_UIT_500.png";
        else
          im2.ImageUrl="images\\Omlaag_AAN_500.png";
        if (itemnumber<10)
          im2.CssClass="normalblocknomargin , height8 , arrow3 , colorwhite , backcolorwhite , colorwhite";
        else
          im2.CssClass="normalblocknomargin , height8 , arrowdn3 , colorwhite , backcolorwhite , colorwhite";
        UpdatePanel1.ContentTemplateContainer.Controls.Add(im2);
      }
      else
      { ImageButton ib2=new ImageButton();
        ib2.ID="omlaag";
        if (!scrolldown && !scrollup)
          ib2.ImageUrl="images\\Omlaag_NEUTRAAL_500.png";
        else if (!scrolldown)
          ib2.ImageUrl="images\\Omlaag_UIT_500.png";
        else
          ib2.ImageUrl="images\\Omlaag_AAN_500.png";
        if (itemnumber<10)
          ib2.CssClass="normalblocknomargin , height8 , arrow3 , colorwhite , backcolorwhite , colorwhite";
        else
          ib2.CssClass="normalblocknomargin , height8 , arrowdn3 , colorwhite , backcolorwhite , colorwhite";
        ib2.Attributes.Add("onclick","return scrollfunc(2);");
        UpdatePanel1.ContentTemplateContainer.Controls.Add(ib2);
      }
      // Same scroll codes as the users footer; wheelenable is left untouched when neither arrow is
      // active.
      if (scrollup && !scrolldown)
        wheelenable.Text="1";
      if (!scrollup && scrolldown)
        wheelenable.Text="2";
      if (scrollup && scrolldown)
        wheelenable.Text="3";
    }

    /// <summary>
    /// Draws the option picker for one queue. mode 1 uses the queue's Mode column and the
    /// bedr_/gedr_ ids, while any other mode uses notifynrcrit and the bcod_/icod_ ids. Each option
    /// is a coloured cell, a text button and a tick image, and both clickable controls post back to
    /// the update_wachtenden handlers.
    /// </summary>
    private void create_wachtenden(int mode)
    { int i=0;
      // These starting values are replaced by the first result row, with 0 for any NULL column.
      long bedrstcod=1;
      long voordefcod=2;
      long voordessel=3;


      SqlDataReader dr;
      int numdisqualify=0;
      int mAKTQUEUE;
      int groupx;
      int colindex;
      int selindex;
      int bedrindex;
      // disqualifyrows is both the page size of the option list and the boundary between the first
      // and second page.
      int disqualifyrows=7;

      string connectionString=VGglobal.get_registry_generalconnectionstring("user");

      // The same fallback rule as show_agents_in_queue: 7 when get_urlrows throws or returns less
      // than 5.
      try { disqualifyrows=get_urlrows(); }
      catch (Exception) { disqualifyrows=7; }
      if (disqualifyrows<5)
        disqualifyrows=7;

      try
      { List<FULLCRITERIA> glob6=new List<FULLCRITERIA>();
        using (SqlConnection conn=new SqlConnection(connectionString))
        { conn.Open();
          using (SqlCommand cmd=new SqlCommand("svg_sp_getqueuesforusers", conn))
          { cmd.CommandType=System.Data.CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@userid",get_userid());
            cmd.Parameters[0].SqlDbType=System.Data.SqlDbType.Int;
            cmd.Parameters[0].Direction=System.Data.ParameterDirection.Input;
            dr=cmd.ExecuteReader();
            // The stored procedure's first row holds user-level values in columns 0, 2 and 3.
            // Every later row describes one queue and becomes a FULLCRITERIA entry in glob6.
            if (dr.Read())
              do
              { if (i ==0)
                { if (dr.IsDBNull(0))
                    bedrstcod=0;
                  else
                    bedrstcod=dr.GetInt32(0);
                  if (dr.IsDBNull(2))
                    voordefcod=0;
                  else
                    voordefcod=dr.GetInt32(2);
                  if (dr.IsDBNull(3))
                    voordessel=0;
                  else
                    voordessel=dr.GetInt32(3);
                }
                else
                { FULLCRITERIA gr1;
                  gr1=new FULLCRITERIA();
                  if (dr.IsDBNull(0))
                    gr1.campaignid=0;
                  else
                    gr1.campaignid=dr.GetInt32(0);
                  if (dr.IsDBNull(1))
                    gr1.campaignname=String.Empty;
                  else
                    gr1.campaignname=dr.GetString(1);
                  // A NULL Mode becomes 2, which the mode 1 arithmetic below turns into selindex
                  // 1, the first option.
                  if (dr.IsDBNull(2))
                    gr1.Mode=2;
                  else
                    gr1.Mode=dr.GetInt32(2);
                  if (dr.IsDBNull(4))
                    gr1.notifynrcrit=0;
                  else
                    gr1.notifynrcrit=dr.GetInt32(4);
                  if (dr.IsDBNull(5))
                    gr1.notifytimecrit=0;
                  else
                    gr1.notifytimecrit=dr.GetInt32(5);
                  if (dr.IsDBNull(6))
                    gr1.greencolourbg=0;
                  else
                    gr1.greencolourbg=dr.GetInt32(6);
                  if (dr.IsDBNull(7))
                    gr1.greencolourfg=0;
                  else
                    gr1.greencolourfg=dr.GetInt32(7);
                  if (dr.IsDBNull(8))
                    gr1.redcolourbg=0;
                  else
                    gr1.redcolourbg=dr.GetInt32(8);
                  if (dr.IsDBNull(9))
                    gr1.redcolourfg=0;
                  else
                    gr1.redcolourfg=dr.GetInt32(9);
                  glob6.Add(gr1);
                }


                // i counts result rows so that only the first one is treated as the user-level
                // row.
                i ++;
              }
              while (dr.Read());
            dr.Close();
          }
        }


        // numdisqualify stays 0 here, which limits the page index taken from wheelsum1 to at most
        // 1.
        numdisqualify=0;

        mAKTQUEUE=-1;

        // subfuncinfo must hold an integer queue id, with 0 meaning no specific queue. Text that
        // does not parse throws, and the outer catch then stops all further rendering.
        groupx=Convert.ToInt32(subfuncinfo.Text);

        i=0;
        // The loop does not stop early, so if several entries share the id, mAKTQUEUE ends on the
        // last of them.
        for (;i<glob6.Count;i ++)
        { if (groupx==glob6[i].campaignid)
            mAKTQUEUE=i;
        }

        selindex=-1;
        // In mode 1 the stored Mode is reduced to a choice number: for example, 105 % 100 = 5 and
        // 5 / 2 = 2. In the other mode notifynrcrit is used as it is. With groupx 0, selindex
        // stays -1, so no tick matches.
        if (mode ==1 )
        { if (groupx !=0)
          { selindex=glob6[mAKTQUEUE].Mode;
            selindex %=100;
            selindex /=2;
          }
        }
        else
        { if (groupx !=0)
            selindex=glob6[mAKTQUEUE].notifynrcrit;
        }

        Label lb1=new Label();
        lb1.Text="";
        lb1.EnableViewState=false;
        lb1.CssClass="leftblock , height18pad , padwidthtotal2init , backcolorheader";
        UpdatePanel1.ContentTemplateContainer.Controls.Add(lb1);

        Label lb13=new Label();
        // The title is text 23 when no queue is selected, otherwise the queue name, followed by
        // text 25 or 26 depending on mode.
        if (groupx==0)
        { lb13.Text=get_tekst(23)+
            (mode ==1 ?" - "+get_tekst(25):" - "+get_tekst(26));
        }
        else
        { lb13.Text=glob6[mAKTQUEUE].campaignname+
            (mode ==1 ?" - "+get_tekst(25):" - "+get_tekst(26));
        }
        lb13.EnableViewState=false;
        lb13.CssClass="leftblock , height18pad , padwidthtotal2 , backcolorheader";
        UpdatePanel1.ContentTemplateContainer.Controls.Add(lb13);

        Panel p1=new Panel();
        p1.CssClass="bothblock , height0 , width0";
        p1.EnableViewState=false;
        UpdatePanel1.ContentTemplateContainer.Controls.Add(p1);

        // A red strip under the title; the panels on either side of it are the usual zero-size
        // separators.
        Panel p12=new Panel();
        p12.CssClass="normalblock , height9 , width72, backcolorredeven ";
        p12.EnableViewState=false;
        UpdatePanel1.ContentTemplateContainer.Controls.Add(p12);

        Panel p16=new Panel();
        p16.CssClass="bothblock , height0 , width0";
        p16.EnableViewState=false;
        UpdatePanel1.ContentTemplateContainer.Controls.Add(p16);

        bedrindex=0;

        if (mAKTQUEUE >=0 || groupx==0)
        { if (wheelsum1.Text.Length>0)
          { try
            { colindex=Convert.ToInt32(wheelsum1.Text);
              if (colindex> numdisqualify+1)
              { colindex=numdisqualify+1;
                wheelsum1.Text=Convert.ToString(colindex);
                bedrindex=colindex;
              }
              else
                bedrindex=colindex;
            }
            catch (Exception) {}
          }
          else
          { if (groupx !=0)
            { if (selindex>disqualifyrows)
                bedrindex=1;
            }
          }

          // Page 0 shows options 0 .. disqualifyrows-1, and page 1 shows disqualifyrows .. 9. With
          // the default of 7, that is seven options and then three.
          i=bedrindex==0 ?0:disqualifyrows;
          for (;i<(bedrindex ==0 ?disqualifyrows:10);i ++)
          { Label disqualifylb2=new Label();
            disqualifylb2.Text="";
            disqualifylb2.EnableViewState=false;
            // The seven background colours cycle with the option index, so options 0 and 7 share
            // backcolor1.
            switch (i%7)
            { case 0:disqualifylb2.CssClass="leftblock , height18 , padwidthtotalinit , backcolor1";
                break;
              case 1:disqualifylb2.CssClass="leftblock , height18 , padwidthtotalinit , backcolor2";
                break;
              case 2:disqualifylb2.CssClass="leftblock , height18 , padwidthtotalinit , backcolor3";
                break;
              case 3:disqualifylb2.CssClass="leftblock , height18 , padwidthtotalinit , backcolor4";
                break;
              case 4:disqualifylb2.CssClass="leftblock , height18 , padwidthtotalinit , backcolor5";
                break;
              case 5:disqualifylb2.CssClass="leftblock , height18 , padwidthtotalinit , backcolor6";
                break;
              case 6:disqualifylb2.CssClass="leftblock , height18 , padwidthtotalinit , backcolor7";
                break;

            }
            UpdatePanel1.ContentTemplateContainer.Controls.Add(disqualifylb2);

            Button disqualifybt3=new Button();
            // Option 0 has its own caption (text 28). Every other option is labelled with i+1, so
            // the second option reads as number 2.
            if (i==0)
              disqualifybt3.Text=get_tekst(28);
            else
              disqualifybt3.Text=String.Format(get_tekst(29)+" {0} {1}",i+1,get_tekst(30));
            disqualifybt3.EnableViewState=false;
            switch (i%7)
            { case 0: disqualifybt3.CssClass="leftblock , height18 , padwidthtotal , backcolor1";
                break;
              case 1:disqualifybt3.CssClass="leftblock , height18 , padwidthtotal , backcolor2";
                break;
              case 2:disqualifybt3.CssClass="leftblock , height18 , padwidthtotal ,  backcolor3";
                break;
              case 3:disqualifybt3.CssClass="leftblock , height18 , padwidthtotal , backcolor4";
                break;
              case 4:disqualifybt3.CssClass="leftblock , height18 , padwidthtotal , backcolor5";
                break;
              case 5:disqualifybt3.CssClass="leftblock , height18 , padwidthtotal , backcolor6";
                break;
              case 6:disqualifybt3.CssClass="leftblock , height18 , padwidthtotal , backcolor7";
                break;
            }
            // The id suffix is 0 for the first option and i+1 after that, so the suffix 1 never
            // occurs and each suffix equals the number shown on the button.
            if (mode ==1)
              disqualifybt3.ID="bedr_"+Convert.ToString(i ==0 ?i:i+1);
            else
              disqualifybt3.ID="bcod_"+Convert.ToString(i ==0 ?i:i+1);
            // These handlers are attached to dynamically created controls, so ASP.NET raises them
            // on postback only if the same controls are built again with the same ids before
            // events are processed.
            disqualifybt3.Click+=new EventHandler(update_wachtenden_button);
            UpdatePanel1.ContentTemplateContainer.Controls.Add(disqualifybt3);

            ImageButton disqualifyim4=new ImageButton();
            // The tick is on for option 0 when selindex is 0 or 1, and on for option i when i+1
            // equals selindex. For example, selindex 4 ticks the option labelled 4 (i = 3).
            if ((selindex==0 || selindex==1) && i==0 || i+1==selindex)
              disqualifyim4.ImageUrl="images\\Vink_AAN_500.png";
            else
              disqualifyim4.ImageUrl="images\\Vink_UIT_500.png";
            if (mode ==1)
              disqualifyim4.ID="gedr_"+Convert.ToString(i ==0 ?i:i+1);
            else
              disqualifyim4.ID="icod_"+Convert.ToString(i ==0 ?i:i+1);
            switch (i%7)
            { case 0:disqualifyim4.CssClass="leftblock , height18 , padwidthtotalvinkje , backcolor1";
                break;
              case 1:disqualifyim4.CssClass="leftblock , height18 , padwidthtotalvinkje , backcolor2";
                break;
              case 2:disqualifyim4.CssClass="leftblock , height18 , padwidthtotalvinkje , backcolor3";
                break;
              case 3:disqualifyim4.CssClass="leftblock , height18 , padwidthtotalvinkje , backcolor4";
                break;
              case 4:disqualifyim4.CssClass="leftblock , height18 , padwidthtotalvinkje , backcolor5";
                break;
              case 5:disqualifyim4.CssClass="leftblock , height18 , padwidthtotalvinkje , backcolor6";
                break;
              case 6:disqualifyim4.CssClass="leftblock , height18 , padwidthtotalvinkje , backcolor7";
                break;
            }
            disqualifyim4.Click+=new ImageClickEventHandler(update_wachtenden);
            UpdatePanel1.ContentTemplateContainer.Controls.Add(disqualifyim4);

            Panel disqualifypanel5=new Panel();
            disqualifypanel5.CssClass="bothblock , height0 , width0";
            disqualifypanel5.EnableViewState=false;
            UpdatePanel1.ContentTemplateContainer.Controls.Add(disqualifypanel5);
          }

          // Pads the option list to the page height. For page 1 the count is disqualifyrows minus
          // the 10-disqualifyrows options shown: with 7 that gives 14-10 = 4. The flags passed
          // differ between a short first page, a first page of 10 or more, and the second page.
          if (bedrindex==0)
          { if (disqualifyrows<10)
              create_empty_longrows(0,false,true,-1,true,disqualifyrows);
            else create_empty_longrows(disqualifyrows-10,false,false,-1,true,disqualifyrows);
          }
          else create_empty_longrows(2*disqualifyrows-10,true,false,-1,true,disqualifyrows);
        }
      }
      catch (Exception) {}
    }

    // "Users" tab: the colleagues in my queues with their state (logged out / available / busy / away / do not disturb,
    // inactive in the queue) and the queue, in the queue's colour
    public void show_agents_in_queue()
    {
      // rows is the fixed height of the list. It falls back to 7 when get_urlrows throws or
      // returns less than 5.
      int rows = 7;
      int offset = 0;
      int last;
      string sqlstring = string.Empty;
      string cssfile = get_cssfile();
      List<GEBRUIKERS> agents = new List<GEBRUIKERS>();
      try { rows = get_urlrows(); } catch (Exception) { rows = 7; }
      if (rows < 5) { rows = 7; }

      // Three column headers (texts 41, 42 and 0) in the same widths as the data cells: 153, 72
      // and 153.
      Label header1 = new Label();
      header1.Text = get_tekst(41);
      header1.EnableViewState = false;
      header1.CssClass = "leftblock , height18pad , width153 , colorwhite , backcolortabfocus , colorwhite";
      UpdatePanel1.ContentTemplateContainer.Controls.Add(header1);
      Label header2 = new Label();
      header2.Text = get_tekst(42);
      header2.EnableViewState = false;
      header2.CssClass = "normalblock , height18pad , width72 , colorwhite , backcolortabfocus , colorwhite";
      UpdatePanel1.ContentTemplateContainer.Controls.Add(header2);
      Label header3 = new Label();
      header3.Text = get_tekst(0);
      header3.EnableViewState = false;
      header3.CssClass = "normalblock , height18pad , width153 , colorwhite , backcolortabfocus , colorwhite";
      UpdatePanel1.ContentTemplateContainer.Controls.Add(header3);
      Panel headerpanel = new Panel();
      headerpanel.CssClass = "bothblock , height0 , width0";
      headerpanel.EnableViewState = false;
      UpdatePanel1.ContentTemplateContainer.Controls.Add(headerpanel);

      try
      {
        // Lists every active member of every active queue that the current user also belongs to,
        // so a colleague appears once per shared queue, sorted by queue name and then user name.
        // The left join plus isnull makes users without a waiting-users row come back with state
        // 0. The CASE column is 1 when the login status is 1 or the heartbeat is less than a
        // minute old.
        sqlstring = "select svg_ta_users.userid, svg_ta_users.name, svg_ta_queuenames.queuenameid, svg_ta_queuenames.queuename, " +
          "svg_ta_queuemembers.mode, svg_ta_queuemembers.priority, isnull(svg_ta_queuewaitingusers.state, 0), " +
          "case when svg_ta_queuewaitingusers.ucloginstatus = 1 or dateadd(minute, 1, svg_ta_queuewaitingusers.heartbeat) > getdate() then 1 else 0 end, " +
          "isnull(svg_ta_queuewaitingusers.busystatus, 0), isnull(svg_ta_queuenames.queuecolorbg, 0), isnull(svg_ta_queuemembers.skilllevel, -1), svg_ta_queuemembers.skilldescription " +
          "from svg_ta_queuemembers inner join svg_ta_users on svg_ta_users.userid = svg_ta_queuemembers.userid " +
          "inner join svg_ta_queuenames on svg_ta_queuenames.queuenameid = svg_ta_queuemembers.queuenameid " +
          "left join svg_ta_queuewaitingusers on svg_ta_queuewaitingusers.userid = svg_ta_queuemembers.userid " +
          "where svg_ta_users.active = 1 and svg_ta_queuenames.active = 1 and svg_ta_queuemembers.queuenameid in " +
          "(select queuenameid from svg_ta_queuemembers where userid = @userid) " +
          "order by svg_ta_queuenames.queuename, svg_ta_users.name";
        using (SqlConnection conn = new SqlConnection(VGglobal.get_registry_generalconnectionstring("user")))
        {
          conn.Open();
          using (SqlCommand cmd = new SqlCommand(sqlstring, conn))
          {
            // The user id is passed as a parameter and cast to int, and the query text is logged
            // without its value.
            cmd.Parameters.AddWithValue("@userid", (int)get_userid());
            VGglobal.global_log_to_file("user", sqlstring, 1075, 4);
            using (SqlDataReader reader = cmd.ExecuteReader())
            {
              while (reader.Read())
              {
                GEBRUIKERS agent = new GEBRUIKERS();
                agent.agentid = reader.GetInt32(0);
                agent.agentname = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                agent.campaignid = reader.GetInt32(2);
                agent.campaignname = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
                agent.mode = reader.IsDBNull(4) ? 0 : reader.GetInt32(4);
                // A NULL priority defaults to 5 so that it is not mistaken for priority 0, which
                // the status logic below treats as inactive in the queue.
                agent.priority = reader.IsDBNull(5) ? 5 : reader.GetInt32(5);
                // The live state counts only when the CASE column says the user is logged in or
                // recently seen; otherwise the state is forced to 0, which shows as logged out.
                agent.state = Convert.ToInt32(reader.GetValue(7)) == 1 ? Convert.ToInt32(reader.GetValue(6)) : 0;
                agent.busystate = Convert.ToInt32(reader.GetValue(8));
                agent.rgbcolor = Convert.ToInt32(reader.GetValue(9));
                agent.skilllevel = Convert.ToInt32(reader.GetValue(10));
                agent.skilldescription = reader.IsDBNull(11) ? string.Empty : reader.GetString(11);
                // Order matters: a logged-out state wins over everything, and priority 0 is
                // checked before busy. So a user in state 2 with priority 0 shows as inactive, not
                // busy.
                if (agent.state == 0 || agent.state == 6)
                  agent.statusname = get_tekst(56);        // logged out (6: SwyxIt! client not available)
                else if (agent.priority == 0)
                  agent.statusname = get_tekst(58);        // inactive in this queue
                else if (agent.state == 2 || agent.busystate > 0)
                  agent.statusname = get_tekst(83);        // busy
                else if (agent.state == 4)
                  agent.statusname = get_tekst(54);        // away
                else if (agent.state == 5)
                  agent.statusname = get_tekst(55);        // do not disturb
                else
                  agent.statusname = get_tekst(53);        // available
                agents.Add(agent);
              }
            }
          }
        }

        // The loop below treats the result as the inclusive index of the last visible agent and
        // offset as the first one.
        last = page_window(agents.Count, rows, ref offset);

        for (int i = offset; i <= last; i++)
        {
          // Stripes follow the position on screen, not the list index, so the first visible row is
          // always oneven whatever the offset.
          string evenodd = ((i - offset) % 2 == 1) ? "backcoloreven" : "backcoloroneven";
          Label agentname = new Label();
          // Names and queue names come from the database and are HTML-encoded. The status text
          // comes from get_tekst and is set as it is.
          agentname.Text = System.Web.HttpUtility.HtmlEncode(agents[i].agentname);
          agentname.ToolTip = agents[i].skilldescription;
          agentname.EnableViewState = false;
          agentname.CssClass = "leftblock , height18 , width153 , " + evenodd + " , colorletterl , nowrapstyle";
          UpdatePanel1.ContentTemplateContainer.Controls.Add(agentname);

          Label agentstate = new Label();
          agentstate.Text = agents[i].statusname;
          agentstate.EnableViewState = false;
          agentstate.CssClass = "normalblock , height18 , width72 , " + evenodd + " , colorletter";
          UpdatePanel1.ContentTemplateContainer.Controls.Add(agentstate);

          Label agentqueue = new Label();
          agentqueue.Text = System.Web.HttpUtility.HtmlEncode(agents[i].campaignname);
          agentqueue.EnableViewState = false;
          agentqueue.CssClass = "normalblock , height18 , width153 , colorwhite , colorwhitel , nowrapstyle";
          // The queue colour is packed as R*1000000 + G*1000 + B. For example, 255128064 splits
          // into 255, 128 and 64. It is applied only when check_rgb accepts the value; otherwise
          // the cell keeps its CSS colours.
          if (check_rgb(agents[i].rgbcolor))
          {
            agentqueue.BackColor = VGglobal.get_correct_color(agents[i].rgbcolor / 1000000, (agents[i].rgbcolor % 1000000) / 1000, agents[i].rgbcolor % 1000, cssfile);
          }
          UpdatePanel1.ContentTemplateContainer.Controls.Add(agentqueue);

          Panel rowpanel = new Panel();
          rowpanel.CssClass = "bothblock , height0 , width0";
          rowpanel.EnableViewState = false;
          UpdatePanel1.ContentTemplateContainer.Controls.Add(rowpanel);
        }
        // When everything fits, the list is padded to rows with no active arrows, and the counter
        // shows the number of agents.
        if (agents.Count <= rows)
        {
          create_empty_gebruikersrows(rows - agents.Count, false, false, agents.Count, rows);
        }
        else
        {
          // The padding is rows minus the number of rows shown. For example, rows 7, 12 agents,
          // offset 7 and last 11 pads 7-1-4 = 2 rows, enables only up, and sets wheelenable to 1.
          create_empty_gebruikersrows(rows - 1 - (last - offset), offset > 0, last < (agents.Count - 1), agents.Count, rows);
        }
      }
      catch (Exception ex)
      {
        // On any failure the message and the query text are logged. The headers and any rows
        // already added stay on the panel.
        VGglobal.global_log_to_file("user", string.Format("Error in show_agents_in_queue: {0} executing {1}", ex.Message, sqlstring), 1076, 0);
      }
      // Runs after both success and failure, so the panel is refreshed with whatever was built.
      UpdatePanel1.Update();
    }
}
