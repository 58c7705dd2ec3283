using Welterel;
using Welterel.Pages;
using Newtonsoft.Json;
using System.IO;

namespace Lib
{
    internal class Files
    {
        public static string create_file_json()
        {
            int c = 0;

            Data.files_array work_data = new Data.files_array();
            foreach (string item in Data.User.sharefile)
            {
 
                if (System.IO.File.Exists(item))
                {
                    FileInfo info = new FileInfo(item);
                    if (info.Length > 0)
                    {

                        if (Data.User.isvip)
                        {
                            if (c >= 500)
                            {
                                MainWindow.form_main.ShowBox("当前最多只能分享500个文件!", Panuon.UI.Silver.DefaultButton.One, Panuon.UI.Silver.MessageBoxIcon.Info, System.Windows.MessageBoxButton.OK, "提示");

                                break;
                            }
                        }
                        else
                        {
                            if (c >= 50)
                            {

                                MainWindow.form_main.ShowBox("普通用户只能分享最多50个文件!", Panuon.UI.Silver.DefaultButton.One, Panuon.UI.Silver.MessageBoxIcon.Info, System.Windows.MessageBoxButton.OK, "提示");
                                break;
                            }

                        }


                        Data.file_item workitem = new Data.file_item();

                       
                        workitem.ext = info.Extension;
                        workitem.fullpath = info.FullName;
                        workitem.filename = info.Name;
                        workitem.update_time = info.LastWriteTime.ToString();
                        workitem.size = info.Length.ToString();
                        workitem.pc_id = Data.server.pc_id;

                        work_data.list.Add(workitem);


                        c++;
                    }
                }


            }



            return JsonConvert.SerializeObject(work_data.list);
        }

        public System.IO.FileInfo getInfo(string path)
        {
            return new System.IO.FileInfo(path);
        }


    }
}
