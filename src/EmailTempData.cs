/*
 * Data shapes for mail replies. The list, detail and reward replies each wrap a code and msg
 * around a data payload. The detail payload also carries the user's mail state and a list of
 * attached goods.
 */
using System.Collections.Generic;


public class EmailListTempData
{
    public int code;
    public string msg;
    public EmailTempData data;
}

public class EmailTempData{
    public int count;  
    public int unread;
    public List<EmailItemTempData> data;
}

public class EmailItemTempData
{
    public int id;        
    public string title;  
    public int status;     
    public int end_time;    
    public string status_text; 
    public string show_end_time; 
}

public class EmailInfoTempData
{
    public int code;
    public string msg;
    public EmailInfoItemTempData data;
}

public class EmailInfoItemTempData
{
    public int id;             
    public string title;    
    public string content;     
    public string images;  
    public EmailUserInfoTempData user;
    public List<EmailAnnexInfoTempData> annex;
}

public class EmailUserInfoTempData
{
    public int id;    
    public int status;     
    public int end_time;    
    public string status_text; 
    public string show_end_time; 
}

public class EmailAnnexInfoTempData
{
    /// <summary>
    /// Each attachment is one goods id with its quantity.
    /// </summary>
    public int goods_id;    
    public int goods_num;     
}

public class EmailRewardTempData
{
    public int code;
    public string msg;
    public EmailRewardItemTempData data;
}

/// <summary>
/// The reward payload repeats a code and msg pair inside data, nested under the outer reply's own
/// code and msg.
/// </summary>
public class EmailRewardItemTempData
{
    public int code;
    public string msg;
}
