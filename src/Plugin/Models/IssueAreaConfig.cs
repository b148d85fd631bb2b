using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Plugin.App.Models;

/// <summary>
/// General configuration of the IssueArea
/// </summary>
public class IssueAreaConfig
{
    /// <summary>
    /// Включена выдача для зала
    /// </summary>
    public bool HallEnabled { get; set; }
    
    /// <summary>
    /// Включена выдача для доставки
    /// </summary>
    public bool DeliveryEnabled { get; set; }
    
    /// <summary>
    /// Включен автополучение эндпоинтов платформ
    /// </summary>
	public bool AutoIpsEnabled { get; set; }
	
	/// <summary>
	/// Ip-адреса платформ, задаваемые вручную
	/// </summary>
	public List<string> ManualIps { get; set; }
	
	/// <summary>
	/// Ip-адреса платформ, задаваемые автоматически
	/// </summary>
	public List<string> AutoIps { get; set; }

	/// <summary>
	/// Проверяет корректность заданных эндпоинтов и возвращает список корректных IP-адресов
	/// </summary>
	public List<IPAddress> GetParsedIps() => 
		AutoIpsEnabled ? 
			AutoIps
				.Where(ip => IPAddress.TryParse(ip, out _))
				.Select(ip => IPAddress.Parse(ip))
				.ToList() 
			: 
			ManualIps
				.Where(ip => IPAddress.TryParse(ip, out _))
				.Select(ip => IPAddress.Parse(ip))
				.ToList();
}
