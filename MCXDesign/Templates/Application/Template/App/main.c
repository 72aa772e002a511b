/* main.c: the application's main source. MCXDesign writes the two files it includes when the
   project is saved: the logic page (MyApp) and the user interface (VIEW_MainForm). */
#include "mcxblocks_app.c"
#include "mcxblocks_UI.c"

void main()
{
    while (1)
    {
        TMyApp_Execute(MyApp);
        TVIEW_MainForm_Execute(VIEW_MainForm);
    }
}
