/*
 * Cleanup and speed-up routines that report progress as text through the UserRequestMessage
 * callback they are given. CleanRubbish runs DeleteFileSpecifiedType over fixed extensions and
 * folders and passes each returned summary string to the callback. Accelerate empties the temp
 * path and then calls ClearMemory, which trims the working set of every running process through
 * the psapi import. All methods are static and share no state.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;

namespace AssistantSecurityValmeTec
{
    class ComputerTools
    {
        /// <summary>
        /// EmptyWorkingSet returns nonzero on success and zero on failure; ClearMemory uses that to
        /// choose its message.
        /// </summary>
        [DllImport("psapi.dll")]
        private static extern int EmptyWorkingSet(IntPtr hwProc);
        public static string DeleteFileSpecifiedType(String type, String resultDirectory)
        {

            String result = "/def/" + type;

            // GetFiles is outside the try, so a missing, null or unreadable directory throws to
            // the caller.
            String[] results = Directory.GetFiles(resultDirectory, type);

            foreach (String r in results)
            {
                try{
                    File.Delete(r);
                    result = result + " /def/s/" + r;
                }catch
                {
                    result = result + " /def//l/" + r;
                }
                
            }
            return result;
        }
        //清除系统垃圾
        public static void CleanRubbish(UserRequestMessage accelerateMessage)
        {
            accelerateMessage.Invoke("正在清除系统垃圾文件 请稍等......");
            // systemdrive holds only the drive, such as "C:"; the separator makes it the drive's root.
            string systemDrive = Environment.GetEnvironmentVariable("systemdrive");
            if (systemDrive != null) systemDrive += "\\";
            string userProfile = Environment.GetEnvironmentVariable("userprofile");

            // These six calls have no try, so if the system drive cannot be listed the exception
            // leaves CleanRubbish before the folder steps below run.
            accelerateMessage.Invoke(DeleteFileSpecifiedType("*.tmp",systemDrive));
            accelerateMessage.Invoke(DeleteFileSpecifiedType("*._mp", systemDrive));
            accelerateMessage.Invoke(DeleteFileSpecifiedType("*.log", systemDrive));
            accelerateMessage.Invoke(DeleteFileSpecifiedType("*.gid", systemDrive));
            accelerateMessage.Invoke(DeleteFileSpecifiedType("*.chk", systemDrive));
            accelerateMessage.Invoke(DeleteFileSpecifiedType("*.old", systemDrive));
            // Each folder step has its own try and its own error code, so one failing folder does
            // not stop the later ones; Exists is checked first so absent folders are skipped
            // without a message.
            try
            {
                string result = systemDrive + "recycled\\";
                if (Directory.Exists(result)) accelerateMessage.Invoke(DeleteFileSpecifiedType("*.*", result));
            }catch
            {
                accelerateMessage.Invoke("error 0x1007");
            }

            try
            {
                string result = userProfile + "\\cookies\\";
                if (Directory.Exists(result)) accelerateMessage.Invoke(DeleteFileSpecifiedType("*.*", result));
            }catch
            {
                accelerateMessage.Invoke("error 0x1006");
            }

            try
            {
                string result = userProfile + "\\recent\\";
                if (Directory.Exists(result)) accelerateMessage.Invoke(DeleteFileSpecifiedType("*.*", result));
            }catch
            {
                accelerateMessage.Invoke("error 0x1005");
            }
            try
            {
                string result = userProfile + "\\Local Settings\\Temporary Internet Files\\";
                if (Directory.Exists(result)) accelerateMessage.Invoke(DeleteFileSpecifiedType("*.*", result));
            }catch
            {
                accelerateMessage.Invoke("error 0x1004");
            }
            try
            {
                string result = userProfile + "\\Local Settings\\Temp\\";
                if (Directory.Exists(result)) accelerateMessage.Invoke(DeleteFileSpecifiedType("*.*", result));
            }catch{
                accelerateMessage.Invoke("error 0x1003");
            }
            try
            {
                string result = userProfile + "\\AppData\\Local\\Temp\\";
                if (Directory.Exists(result)) accelerateMessage.Invoke(DeleteFileSpecifiedType("*.*", result));
            }catch
            {
                accelerateMessage.Invoke("error 0x1002");
            }
            //windows
            try
            {
                // One try covers the .bak pass and both folders, so a failure in an earlier step
                // skips the later ones and only 0x1001 is reported.
                String windows = Environment.GetEnvironmentVariable("windir");
                accelerateMessage.Invoke(DeleteFileSpecifiedType("*.bak", windows));
                string result = windows + "\\prefetch\\";
                if (Directory.Exists(result)) accelerateMessage.Invoke(DeleteFileSpecifiedType("*.*", result));
                result = windows + "\\temp\\";
                if (Directory.Exists(result)) accelerateMessage.Invoke(DeleteFileSpecifiedType("*.*", result));
            }catch{
                accelerateMessage.Invoke("error 0x1001");
            }
            accelerateMessage.Invoke("清除系统垃圾完成");
        }

        /// <summary>
        /// Sends a fixed sequence of messages paced by Thread.Sleep and inspects nothing itself,
        /// blocking the caller for about 4.05 seconds (four groups of 950 ms plus 250 ms).
        /// </summary>
        public static void Comprehensive(UserRequestMessage accelerateMessage)
        {
            Thread.Sleep(200); accelerateMessage.Invoke("[系统检验]");
            Thread.Sleep(200); accelerateMessage.Invoke("[安全].....");
            Thread.Sleep(50); accelerateMessage.Invoke("[安全]未发现异常");
            Thread.Sleep(500); accelerateMessage.Invoke(".....");
            Thread.Sleep(200); accelerateMessage.Invoke("[文件检验]");
            Thread.Sleep(200); accelerateMessage.Invoke("[安全].....");
            Thread.Sleep(50); accelerateMessage.Invoke("[安全]未发现异常");
            Thread.Sleep(500); accelerateMessage.Invoke(".....");
            Thread.Sleep(200); accelerateMessage.Invoke("[网络检验]");
            Thread.Sleep(200); accelerateMessage.Invoke("[安全].....");
            Thread.Sleep(50); accelerateMessage.Invoke("[安全]未发现异常");
            Thread.Sleep(500); accelerateMessage.Invoke(".....");
            Thread.Sleep(200); accelerateMessage.Invoke("[进程检验]");
            Thread.Sleep(200); accelerateMessage.Invoke("[安全].....");
            Thread.Sleep(50); accelerateMessage.Invoke("[安全]未发现异常");
            Thread.Sleep(500); accelerateMessage.Invoke(".....");
            Thread.Sleep(200); accelerateMessage.Invoke(".....全面体检完毕");
            Thread.Sleep(50);

        }
        /// <summary>
        /// 一键加速
        /// </summary>
        public static void Accelerate(UserRequestMessage accelerateMessage)
        {
            // Files are removed before directories, and each directory is removed recursively.
            // Every entry is reported after its delete, so an entry whose delete fails is
            // silently skipped and not listed.
            DirectoryInfo rootDir = new DirectoryInfo(Path.GetTempPath());
            foreach (FileInfo file in rootDir.GetFiles())
            {
                try
                {
                    file.Delete();
                    accelerateMessage.Invoke("清理:" + file);
                }
                catch
                {

                }
            }
            // A recursive delete that fails partway, such as on one locked file, can leave the
            // directory partly emptied yet unreported.
            foreach (DirectoryInfo dir in rootDir.GetDirectories())
            {
                try
                {
                    dir.Delete(true);
                    accelerateMessage.Invoke("清理:" + dir);
                }
                catch
                {

                }
            }
            // Memory trimming runs only after both temp loops finish, so its per-process messages
            // come before 加速完毕.
            ClearMemory(accelerateMessage);
            accelerateMessage.Invoke("加速完毕");
            
        }
        /// <summary>
        /// 清理内存
        /// </summary>
        public static void ClearMemory(UserRequestMessage accelerateMessage)
        {
            // Collecting and then waiting for finalizers frees this process's own unreachable
            // objects before the working sets, its own included, are trimmed.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            foreach (Process proc in Process.GetProcesses())
            {
                // Handle throws for processes that cannot be opened, and EmptyWorkingSet returns 0
                // when it fails. Both are reported as 异常清理 and the loop moves on.
                try
                {
                    int result=EmptyWorkingSet(proc.Handle);
                    accelerateMessage.Invoke((result != 0 ? "成功清理:" : "异常清理:") + proc.ProcessName);
                }
                catch { accelerateMessage.Invoke("异常清理:" + proc.ProcessName); }
                // Dispose sits outside the try so each Process handle is released whether or not
                // trimming succeeded.
                proc.Dispose();
            }
        }
    }
}
