/*
 * Manages user accounts and the one logged-in session of this machine, using a user repository, a
 * log repository and FreeSql queries. Password and card logins find the user and decrypt the
 * stored password string to get the role, the password and a first-login flag. They then check the
 * device against the user's machine groups, log out any previous user, and hold the user in
 * LoginUserEntity and CurrentUserInfo. Logout, card binding, password reset and the visible-user
 * list all read that shared pair. Results go out through events, and UserControlManager's idle
 * timer calls back here to log the user out automatically.
 */
using Garretor.User.Entities.User;
using Garretor.Repositories;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using Garretor.User.Enums;
using Garretor.User.Managers;
using Garretor.User.Managers.FTPManager;
using Garretor.Dispenser.Managers.SQLiteManagers;
using Garretor.User.Extensions;

namespace Garretor.User
{
    /// <summary>
    /// The base class is built on the same repository as _repository, so user rows reached through
    /// either one come from the same store.
    /// </summary>
    public class GlobalUserManager : SQLiteManager<UserEntity>, IUserManager, IUserManagerInternal
    {
        private readonly UserConfig _userConfig;
        /// <summary>
        /// Holds user rows; logins, binding and password reset write LastLogin, LastLogout,
        /// UserCard and Password back through it.
        /// </summary>
        private readonly IRepository _repository;
        /// <summary>
        /// Separate store for operation and modify logs. Each successful login, logout and card
        /// binding adds one UserOperationLog here.
        /// </summary>
        private readonly IRepository _logrepository;
        /// <summary>
        /// Used only where a query needs hand-edited SQL, so that SQLite's COLLATE NOCASE can be
        /// added to the generated statement.
        /// </summary>
        private readonly IFreeSql _freeSql;
        /// <summary>
        /// 设备ID
        /// </summary>
        private readonly string _deviceNo;

        /// <summary>
        /// Set by each constructor call, so the last GlobalUserManager built is the one that
        /// UserControlManager's timer and hook handlers read, and that password reset uses to
        /// publish.
        /// </summary>
        public static IUserManager Instance { get; private set; }

        #region 事件

        /// <summary>
        /// 卡号绑定回调
        /// </summary>
        public event EventHandler<BindResultType> UserCardBinded;
        /// <summary>
        /// 登录回调
        /// </summary>
        public event EventHandler<LoginResult> UserLoginedResultCallBack;
        /// <summary>
        /// 用户登录事件
        /// </summary>
        public event EventHandler<UserInfo> OnUserLoginChanged;
        /// <summary>
        /// 用户登出事件
        /// </summary>
        public event EventHandler<UserInfo> OnUserLogoutChanged;

        #endregion

        #region 属性

        /// <summary>
        /// The stored row of the logged-in user, kept so logout and password reset can update it.
        /// It is set and cleared together with CurrentUserInfo.
        /// </summary>
        private UserEntity LoginUserEntity { get; set; }
        public UserInfo CurrentUserInfo { get; private set; }
        public IUserControlManager UserControlManager { get; private set; }
        private IUserDataManager UserDataManager { get; set; }
        /// <summary>
        /// When true, a card read from UserBindOrLoginByCard is bound to the logged-in user instead
        /// of being used to log in.
        /// </summary>
        public bool UserCardBinding { get; set; }

        #endregion

        #region 构造函数
        public GlobalUserManager(UserConfig userConfig, IFreeSql freeSql,IRepository repository, IRepository logrepository,string deviceNo) : base(repository)
        {
            _userConfig = userConfig;
            _freeSql = freeSql;
            _repository = repository;
            _logrepository = logrepository;
            // Upper-cased so that it matches machine group entries, which are upper-cased before
            // comparison; the device check is therefore case-insensitive.
            _deviceNo = deviceNo.ToUpper();
            // Instance must be assigned before any hook or timer event fires, since those handlers
            // dereference GlobalUserManager.Instance.
            Instance = this;
            UserControlManager = new UserControlManager();
            // Wires the idle timer's callback to an automatic logout of the user it reports.
            UserControlManager.UseLogoutRemind += UserControlManager_UseLogoutRemind;
            UserDataManager = new UserDataManager(userConfig.UserDataFileConfig);
        }
        #endregion

        #region 方法
        /// <summary>
        /// 自动登出
        /// </summary>
        private async void UserControlManager_UseLogoutRemind(object sender, UserInfo e)
        {
            // async void, so an exception thrown by UserLogout here is not returned to the timer
            // that raised the event.
            await UserLogout(LogoutStatusType.Auto, e);
        }

        /// <summary>
        /// 管理功能权限
        /// </summary>
        public (bool, string) ManagementFuncPermission()
        {
            // Returns true when no shared data file is used, or when this machine is the
            // management terminal. The terminal name is returned in every case.
            if (!_userConfig.UserDataFileConfig.DataFileEnable)
                return (true, _userConfig.UserDataFileConfig.ManagementTerminalName);
            else if (_userConfig.UserDataFileConfig.DataFileEnable & _userConfig.UserDataFileConfig.ManagementTerminal)
                return (true, _userConfig.UserDataFileConfig.ManagementTerminalName);
            else
                return (false, _userConfig.UserDataFileConfig.ManagementTerminalName);
        }

        #region 用户信息维护
        /// <summary>
        /// 插入用户
        /// </summary>
        /// <returns></returns>
        public async Task InsertUser(UserEntity user)
        {
            await _repository.InsertAsync(user);
        }
        /// <summary>
        /// 更新用户
        /// </summary>
        /// <returns></returns>
        public async Task UpdateUser(UserEntity user)
        {
            await _repository.UpdateAsync(user);
        }

        /// <summary>
        /// 插入用户修改日志
        /// </summary>
        /// <returns></returns>
        public async Task InsertModifyLog(UserModifyLog modifyLog)
        {
            await _logrepository.InsertAsync(modifyLog);
        }

        /// <summary>
        /// 获取用户列表
        /// </summary>
        /// <returns></returns>
        public async Task<List<UserEntity>> GetUserList()
        {
            // The always-true predicate selects every user row; Item1 of the returned tuple is the
            // list.
            var users = await _repository.GetListAsync<UserEntity>(u => true);
            return users.Item1;
        }
        /// <summary>
        /// 删除用户
        /// </summary>
        /// <returns></returns>
        public async Task DeleteUser(UserEntity user)
        {
            await DeleteUserByID(user.Id);
        }
        /// <summary>
        /// 根据ID删除用户
        /// </summary>
        /// <returns></returns>
        public async Task DeleteUserByID(long id)
        {
            await _repository.DeleteAsync<UserEntity>(id);
        }

        /// <summary>
        /// 判断用户名是否已存在
        /// </summary>
        /// <returns></returns>
        public async Task<UserEntity> UserNameExist(string username)
        {
            // Builds the SQL for an exact username match, then edits it so that SQLite compares
            // the names without regard to case.
            var sql = _freeSql.Select<UserEntity>().Where(u => u.Username == username).ToSql();
            // Puts the collation just before the last character of the generated text, which
            // assumes the statement ends immediately after the compared value with one closing
            // character.
            sql = sql.Insert(sql.Length - 1, " COLLATE NOCASE");

            // Runs the edited SQL and returns the first match; callers treat a null result as "no
            // such user".
            return await _freeSql
                .Select<UserEntity>()
                .WithSql(sql)
                .FirstAsync();
        }

        /// <summary>
        /// 判断用户卡号是否已存在
        /// </summary>
        /// <returns></returns>
        public async Task<UserEntity> UserCardExist(string usercard)
        {
            // Same case-insensitive rewrite as UserNameExist, applied to the card number.
            var sql = _freeSql.Select<UserEntity>().Where(u => u.UserCard == usercard).ToSql();
            sql = sql.Insert(sql.Length - 1, " COLLATE NOCASE");

            return await _freeSql
                .Select<UserEntity>()
                .WithSql(sql)
                .FirstAsync();
        }
        #endregion

        /// <summary>
        /// 用户登录, 根据用户名和密码
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        public async Task<LoginResult> UserLoginByPassword(string username, string password)
        {
            var result = new LoginResult();
            try
            {
                // The username lookup is case-insensitive, but the password comparison further
                // down is exact.
                var user = await UserNameExist(username);
                if (user == null)
                {
                    result.LoginResultType = LoginResultType.UserNoExist;
                    return result;
                }

                // The DES key comes from the time the password was last changed, so Password and
                // PasswordChange must always be written together. CurrentUserPasswordReset does
                // this.
                var key = user.PasswordChange.ToString("yyyyMMddHHmmss");
                string decryptpassword = EncryptExtension.DesDecrypt(user.Password, key);

                // The role is the text before the first '#' and the flag is the single character
                // after the last '#', so a password that contains '#' still splits correctly. For
                // example, "3#a#b#1" gives role 3, password "a#b" and flag 1.
                int roleindex = decryptpassword.IndexOf("#", 0);

                // short.Parse throws if there is no '#' or the role text is not numeric. The
                // finally block still raises the callback, and the exception then propagates.
                short role = short.Parse(decryptpassword.Substring(0, roleindex));
                //#标识
                int flagindex = decryptpassword.LastIndexOf("#");
                short firstLogin = short.Parse(decryptpassword.Substring(flagindex + 1, 1));
                //登录人
                var userInfo = new UserInfo
                {
                    Username = user.Username, Dicname = user.Dicname, UserCard = user.UserCard, Remark = user.Remark, 
                    Role = (RoleType)role, LastLogin = user.LastLogin.ToString("yyyy-MM-dd HH:mm:ss"), 
                    LastLogout = user.LastLogout.ToString("yyyy-MM-dd HH:mm:ss"), UserCreateTime = user.CreationTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                    UserLogViewer = user.UserLogViewer
                };
                // An empty MachineGroup means no device restriction. For example, "a|B||" becomes
                // ["A","B"], and this device is then accepted only if its upper-cased number is
                // one of those.
                string[] machineGroups = user.MachineGroup.ToUpper().Split("|", StringSplitOptions.RemoveEmptyEntries);
                //首次直接进入
                if (firstLogin == 0)
                {
                    // While the flag is 0, login is accepted only with this fixed password,
                    // whatever the stored one is.
                    if (password == "123456")
                    {
                        // An empty group list lets any device through; otherwise this device must
                        // be listed.
                        if (machineGroups.Length != 0 && !machineGroups.Contains(_deviceNo))
                        {
                            result.LoginResultType = LoginResultType.MachineGroupMismatch;
                            return result;
                        }
                        // A first-time login stores the user as current so that
                        // CurrentUserPasswordReset can run. It skips the previous-user logout, the
                        // LastLogin update, the log entry and OnUserLoginChanged.
                        result.LoginResultType = LoginResultType.FristTime;
                        result.UserInfo = userInfo;
                        LoginUserEntity = user;
                        CurrentUserInfo = userInfo;
                        return result;
                    }
                    else
                    {
                        result.LoginResultType = LoginResultType.PasswordMismatch;
                        return result;
                    }
                }

                //密码不符 格式：角色#密码#修改标志(0首次创建未进行修改1修改)
                string pwd = decryptpassword.Substring(roleindex + 1, flagindex - roleindex - 1);
                // Ordinal, case-sensitive comparison.
                if (!pwd.Equals(password))
                {
                    result.LoginResultType = LoginResultType.PasswordMismatch;
                    return result;
                }

                //机器分组非空
                if (machineGroups.Length != 0)
                {
                    if (!machineGroups.Contains(_deviceNo))
                    {
                        result.LoginResultType = LoginResultType.MachineGroupMismatch;
                        return result;
                    }
                }

                //自动登出
                if (CurrentUserInfo != null)
                {
                    // Runs before LoginUserEntity is replaced, because UserLogout writes
                    // LastLogout to the entity that is currently held. Doing it afterwards would
                    // stamp the new user instead.
                    await UserLogout(LogoutStatusType.Manual, CurrentUserInfo);
                }

                //更新数据
                user.LastLogin = DateTime.Now;
                // LastLogin is saved on the stored row, while userInfo still shows the previous
                // LastLogin, since it was built before this assignment.
                await _repository.UpdateAsync(user);

                //登录成功
                result.LoginResultType = LoginResultType.Success;
                result.UserInfo = userInfo;

                LoginUserEntity = user;
                CurrentUserInfo = userInfo;

                // 添加登录日志
                await _logrepository.InsertAsync<UserOperationLog>(new UserOperationLog
                {
                    UserName = CurrentUserInfo.Username,
                    DicName = CurrentUserInfo.Dicname,
                    OperateMachine = _deviceNo,
                    Role = CurrentUserInfo.Role.ToString(),
                    UserOperation = "用户登录【密码】"
                });

                var passwordbuff = Encoding.UTF8.GetBytes(pwd);
                // Sends the plain password, Base64-encoded from its UTF-8 bytes, as the sender
                // argument of the login event.
                OnUserLoginChanged?.Invoke(Convert.ToBase64String(passwordbuff), userInfo);

                return result;
            }
            finally
            {
                // Runs for every outcome, including the early returns for a missing user, a wrong
                // password or a group mismatch.
                UserLoginedResultCallBack?.Invoke(this, result);
            }
        }
        /// <summary>
        /// 用户登录 根据卡号
        /// </summary>
        /// <param name="usercard"></param>
        public async Task<LoginResult> UserLoginByCard(string usercard)
        {
            // Refreshes local user data from the shared file before the card lookup; its result is
            // ignored.
            UserDataSynchronize();
            var result = new LoginResult();
            try
            {
                // A blank or whitespace card is reported as UserNoExist without querying.
                if (string.IsNullOrWhiteSpace(usercard))
                {
                    result.LoginResultType = LoginResultType.UserNoExist;
                    return result;
                }
                var user = await UserCardExist(usercard);
                if (user == null)
                {
                    result.LoginResultType = LoginResultType.UserNoExist;
                    return result;
                }

                var key = user.PasswordChange.ToString("yyyyMMddHHmmss");
                string decryptpassword = EncryptExtension.DesDecrypt(user.Password, key);

                int roleindex = decryptpassword.IndexOf("#", 0);

                // Same decrypt-and-split as password login. The first-login flag is parsed but not
                // used here, so a card login does not require a password change first.
                short role = short.Parse(decryptpassword.Substring(0, roleindex));
                //#标识
                int flagindex = decryptpassword.LastIndexOf("#");
                short firstLogin = short.Parse(decryptpassword.Substring(flagindex + 1, 1));

                //登录人
                var userInfo = new UserInfo
                {
                    Username = user.Username,
                    Dicname = user.Dicname,
                    UserCard = user.UserCard,
                    Remark = user.Remark,
                    Role = (RoleType)role,
                    LastLogin = user.LastLogin.ToString("yyyy-MM-dd HH:mm:ss"),
                    LastLogout = user.LastLogout.ToString("yyyy-MM-dd HH:mm:ss"),
                    UserCreateTime = user.CreationTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                    UserLogViewer = user.UserLogViewer
                };

                //机器分组非空
                string[] machineGroups = user.MachineGroup.ToUpper().Split("|", StringSplitOptions.RemoveEmptyEntries);
                // Same device check as password login.
                if (machineGroups.Length != 0)
                {
                    if (!machineGroups.Contains(_deviceNo))
                    {
                        result.LoginResultType = LoginResultType.MachineGroupMismatch;
                        return result;
                    }
                }

                //自动登出
                if (CurrentUserInfo != null)
                {
                    // Must run before the new user is stored so that the previous user's row gets
                    // the logout time.
                    await UserLogout(LogoutStatusType.Manual, CurrentUserInfo);
                }

                //更新数据
                user.LastLogin = DateTime.Now;
                await _repository.UpdateAsync(user);

                //登录成功
                result.LoginResultType = LoginResultType.Success;
                result.UserInfo = userInfo;

                LoginUserEntity = user;
                CurrentUserInfo = userInfo;

                // 添加登录日志
                await _logrepository.InsertAsync<UserOperationLog>(new UserOperationLog
                {
                    UserName = CurrentUserInfo.Username,
                    DicName = CurrentUserInfo.Dicname,
                    OperateMachine = _deviceNo,
                    Role = CurrentUserInfo.Role.ToString(),
                    UserOperation = "用户登录【卡号】"
                });

                //启动系统自动登出
                UserControlManager.SettingMouseHook();

                // No password is known for a card login, so an empty string is passed as the
                // sender.
                OnUserLoginChanged?.Invoke(string.Empty, userInfo);

                // Unlike password login, no callback is raised here; UserBindOrLoginByCard raises
                // UserLoginedResultCallBack with this result.
                return result;
            }
            finally
            {
            }
        }
        /// <summary>
        /// 退出登录
        /// </summary>
        /// <param name="status"></param>
        public async Task<bool> UserLogout(LogoutStatusType status,UserInfo userInfo)
        {
            // Returns false, doing nothing, when no user is given or the given name is not the
            // current user's.
            if (userInfo == null)
            {
                return false;
            }

            // Matched by Username only, so the copy that the idle timer builds is accepted as the
            // current user.
            if (CurrentUserInfo != null && userInfo.Username == CurrentUserInfo.Username)
            {
                LoginUserEntity.LastLogout = DateTime.Now;
                await _repository.UpdateAsync(LoginUserEntity);

                var logentity = new UserOperationLog
                {
                    UserName = CurrentUserInfo.Username,
                    DicName = CurrentUserInfo.Dicname,
                    OperateMachine = _deviceNo,
                    Role = CurrentUserInfo.Role.ToString()
                };
                // Any status other than Manual or Auto leaves UserOperation unset on the log
                // entry.
                switch (status)
                {
                    case LogoutStatusType.Manual:
                        logentity.UserOperation = "用户登出【手动】";
                        break;
                    case LogoutStatusType.Auto:
                        logentity.UserOperation = "用户登出【自动】";
                        break;
                }
                // 写入登出日志
                await _logrepository.InsertAsync<UserOperationLog>(logentity);

                // The status value is passed as the event's sender.
                OnUserLogoutChanged?.Invoke(status, CurrentUserInfo);

                // Clearing both fields marks that no one is logged in; the idle timer and
                // GetVisibleUserList test CurrentUserInfo for this.
                LoginUserEntity = null;
                CurrentUserInfo = null;

                return true;
            }

            return false;
        }

        /// <summary>
        /// 用户登录切换：  卡号绑定
        /// </summary>
        public async Task<BindResultType> UserCardBind(string usercard)
        {
            try
            {
                // Binding needs a logged-in user, because the card is written to LoginUserEntity.
                if (CurrentUserInfo == null)
                {
                    return BindResultType.UserNotLogin;
                }

                // A user whose card is the built-in default keeps it.
                if (CurrentUserInfo.UserCard == "garretor")
                {
                    return BindResultType.DoNotChangeDefault;
                }

                // The duplicate check is an exact match through the repository, unlike the
                // case-insensitive lookup that card login uses.
                var user = await _repository.GetAsync<UserEntity>(u => u.UserCard == usercard, true);
                if (user == null)
                {
                    // The card is saved on the stored row first, and CurrentUserInfo is updated
                    // only after both the save and the log insert succeed.
                    LoginUserEntity.UserCard = usercard;
                    await _repository.UpdateAsync(LoginUserEntity);

                    var logentity = new UserOperationLog
                    {
                        UserName = CurrentUserInfo.Username,
                        DicName = CurrentUserInfo.Dicname,
                        OperateMachine = _deviceNo,
                        Role = CurrentUserInfo.Role.ToString(),
                        UserOperation = "用户绑定卡号"
                    };

                    // 写入卡号绑定日志
                    await _logrepository.InsertAsync(logentity);
                    CurrentUserInfo.UserCard = usercard;
                    return BindResultType.Success;
                }
                else
                {
                    // The card already belongs to some user, possibly the current one.
                    return BindResultType.CardIDRepeat;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a failed save, is reported as Cancel rather than thrown.
                Debug.WriteLine(ex.Message);
                return BindResultType.Cancel;
            }
        }
        /// <summary>
        /// 卡号绑定&登录
        /// </summary>
        public async Task<bool> UserBindOrLoginByCard(string usercard)
        {
            // UserCardBinding decides whether the card is bound or used to log in; either result
            // goes out only through the matching event.
            if (UserCardBinding)
            {
                var result = await UserCardBind(usercard);
                UserCardBinded?.Invoke(this, result);
            }
            else
            {
                var result = await UserLoginByCard(usercard);
                UserLoginedResultCallBack?.Invoke(this, result);
            }
            // Always true; the outcome is reported only through UserCardBinded or
            // UserLoginedResultCallBack.
            return true;
        }

        /// <summary>
        /// 用户修改密码
        /// </summary>
        public async Task<ResetResultType> CurrentUserPasswordReset(UserInfo userInfo, string password, string oldpassword)
        {
            try
            {
                if (LoginUserEntity == null)
                {
                    return ResetResultType.UserNotLogin;
                }

                if (CurrentUserInfo == null)
                {
                    return ResetResultType.UserNotLogin;
                }

                // Decrypts with the key from the current PasswordChange to read the flag. Only a
                // user whose flag is above 0 must supply the matching old password.
                var key = LoginUserEntity.PasswordChange.ToString("yyyyMMddHHmmss");
                string decryptpassword = EncryptExtension.DesDecrypt(LoginUserEntity.Password, key);

                //#标识
                int flagindex = decryptpassword.LastIndexOf("#");
                short firstLogin = short.Parse(decryptpassword.Substring(flagindex + 1, 1));

                if (firstLogin > 0)
                {
                    //密码不符 格式：角色#密码#修改标志(0首次创建未进行修改1修改)
                    int roleindex = decryptpassword.IndexOf("#", 0);
                    string pwd = decryptpassword.Substring(roleindex + 1, flagindex - roleindex - 1);
                    if (!pwd.Equals(oldpassword))
                    {
                        return ResetResultType.OriginPasswordMismatch;
                    }
                }

                var passwordChangeTime = DateTime.Now;
                key = passwordChangeTime.ToString("yyyyMMddHHmmss");
                // The new string is stored as role#password#1, with the role taken from the
                // userInfo argument. The flag 1 makes later logins use the stored password, and
                // the new key comes from the new PasswordChange.
                var encryptPassword = EncryptExtension.DesEncrypt($"{(short)userInfo.Role}#{password}#1", key);
                //修改密码
                LoginUserEntity.Password = encryptPassword;
                // PasswordChange must be saved with the new ciphertext; otherwise the next
                // decryption would use the old key.
                LoginUserEntity.PasswordChange = passwordChangeTime;
                await _repository.UpdateAsync(LoginUserEntity);

                // Clearing the session forces a fresh login with the new password.
                LoginUserEntity = null;
                CurrentUserInfo = null;

                // Publishes the changed user data on a thread-pool thread. This uploads only on
                // the management terminal; elsewhere UserDataPublish returns false.
                await Task.Run(() =>((IUserManagerInternal) Instance).UserDataPublish());
                return ResetResultType.Success;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
                return ResetResultType.Cancel;
            }
        }
        /// <summary>
        /// 得到用户修改日志信息
        /// </summary>
        /// <returns></returns>
        public async Task<(List<UserModifyLog> items, long total)> GetUserModifyLogs(Expression<Func<UserModifyLog, bool>> predicate, int pageIndex = 0, int pageSize = 50)
        {
            return await _logrepository.GetListAsync(predicate,pageIndex,pageSize);
        }

        /// <summary>
        /// 得到用户操作日志信息
        /// </summary>
        /// <returns></returns>
        public async Task<(List<UserOperationLog> items, long total)> GetUserOperationLogs(Expression<Func<UserOperationLog, bool>> predicate, int pageIndex = 0, int pageSize = 50)
        {
            return await _logrepository.GetListAsync(predicate, pageIndex, pageSize);
        }
        /// <summary>
        /// 得到用户名列表
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public List<string> GetUserNameList(string username)
        {
            // Username contains the text, compared case-insensitively through the same SQL
            // rewrite.
            var sql = _freeSql.Select<UserEntity>().Where(u => u.Username.Contains(username)).ToSql();
            sql = sql.Insert(sql.Length - 1, " COLLATE NOCASE");
            var users = _freeSql
                .Select<UserEntity>()
                .WithSql(sql)
                .ToList("Username");
            return users.Select(u => u.Username).ToList();
        }

        /// <summary>
        /// 用户数据同步
        /// </summary>
        public bool UserDataSynchronize()
        {
            try
            {
                // Nothing is synced when no shared file is in use, or on the management terminal,
                // which is the source of the file.
                if (!_userConfig.UserDataFileConfig.DataFileEnable)
                    return true;
                if (_userConfig.UserDataFileConfig.DataFileEnable && _userConfig.UserDataFileConfig.ManagementTerminal)
                    return true;
                // u tells whether the local data differs from the shared file, and d is passed to
                // DataFileUpdate to apply the change. The method returns false only on an
                // exception or a failed update.
                var (u, d) = UserDataManager.UserDataCompare();
                if (u)
                    return UserDataManager.DataFileUpdate(d);
                else
                    return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// 用户信息发布
        /// </summary>
        public bool UserDataPublish()
        {
            try
            {
                // Only the management terminal uploads; other machines, or a failure, return
                // false.
                if (_userConfig.UserDataFileConfig.ManagementTerminal)
                {
                    return UserDataManager.DataFileUpload();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// 获取所有用户信息列表
        /// </summary>
        /// <returns></returns>
        public async Task<List<UserInfo>> GetAllUserList()
        {
            var allUserList = new List<UserInfo>();
            // 查询用户数据
            var userEntities = await GetUserList();
            var index = 0;
            userEntities.ForEach(user =>
            {
                // Each row is decrypted to read its role. A decryption or parse failure propagates
                // and aborts the whole list.
                var key = user.PasswordChange.ToString("yyyyMMddHHmmss");
                string decryptpassword = EncryptExtension.DesDecrypt(user.Password, key);
                int roleindex = decryptpassword.IndexOf("#", 0);
                short role = 0;
                // No '#' (index -1) or a leading '#' (index 0) leaves role 0, which the filter
                // below excludes.
                if (roleindex > 0)
                {
                    role = short.Parse(decryptpassword.Substring(0, roleindex));
                }

                // Only roles 1 to 5 are listed, and Index numbers the kept users 1, 2, 3… in query
                // order.
                if(role>0 && role< 6)
                {
                    allUserList.Add(new UserInfo
                    {
                        Index = ++index,
                        Username = user.Username,
                        Dicname = user.Dicname,
                        UserCard = user.UserCard,
                        Role = (RoleType)role,
                        UserLogViewer = user.UserLogViewer,
                        UserCreateTime = user.CreationTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                        LastLogin = user.LastLogin.ToString("yyyy-MM-dd HH:mm:ss"),
                        LastLogout = user.LastLogout.ToString("yyyy-MM-dd HH:mm:ss"),
                        Remark = user.Remark
                    });
                }
            });

            return allUserList;
        }

        /// <summary>
        /// 获取可见的用户信息列表
        /// </summary>
        /// <returns></returns>
        public async Task<List<UserInfo>> GetVisibleUserList()
        {
            var visibleUserList = new List<UserInfo>();
            // 查询用户数据
            var userEntities = await GetUserList();
            // An empty list is returned if no one is logged in; the query has already run by then.
            if(CurrentUserInfo == null)
            {
                return visibleUserList;
            }
            var index = 0;
            userEntities.ForEach(user =>
            {
                var key = user.PasswordChange.ToString("yyyyMMddHHmmss");
                string decryptpassword = EncryptExtension.DesDecrypt(user.Password, key);
                int roleindex = decryptpassword.IndexOf("#", 0);
                short role = 0;
                if (roleindex > 0)
                {
                    role = short.Parse(decryptpassword.Substring(0, roleindex));
                }

                // 则根据当前登录用户的层级返回相应数据
                if(role > 0 && role < (short)CurrentUserInfo.Role)
                {
                    visibleUserList.Add(new UserInfo
                    {
                        Index = ++index,
                        Username = user.Username,
                        Dicname = user.Dicname,
                        UserCard = user.UserCard,
                        Role = (RoleType)role,
                        UserLogViewer = user.UserLogViewer,
                        UserCreateTime = user.CreationTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                        LastLogin = user.LastLogin.ToString("yyyy-MM-dd HH:mm:ss"),
                        LastLogout = user.LastLogout.ToString("yyyy-MM-dd HH:mm:ss"),
                        Remark = user.Remark
                    });
                }

            });
            // 始终将当前用户添加到可见用户列表中
            visibleUserList.Add(CurrentUserInfo);

            return visibleUserList;
        }

        #endregion
    }
}
