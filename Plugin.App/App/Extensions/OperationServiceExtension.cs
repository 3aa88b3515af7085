using System;
using System.Linq;
using LazyCache;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Data.Brd;

namespace Plugin.App.Extensions
{
	public static class OperationServiceExtension
	{
		/// <summary>
		/// Возвращает id подразделения. Операция выполняется однократно, при первом обращении к функции.
		/// </summary>
		/// <param name="operationService">Сервис Api Iiko</param>
		/// <returns>Номер подразделения</returns>
		public static string GetDepartmentId(this IOperationService operationService)
		{
			return operationService.GetHostRestaurant().DepartmentId.ToString();
		}

		/// <summary>
		/// Возвращает пользователя с ролью [Курьер], если таковой есть
		/// </summary>
		/// <param name="operationService">Сервис Api Iiko</param>
		/// <param name="cache">Кеш данных</param>
		/// <returns>Пользователь, имеюзий роль [Курьер]</returns>
		public static IUser GetCourier(this IOperationService operationService, IAppCache cache)
		{
			// Cached under "Courier" for two hours. Picks the first user of type User who holds a
			// role named exactly "Курьер".
			var user = cache.GetOrAdd("Courier", () =>
			{
				var users = operationService.GetUsers().Where(q => q.Type.Equals(UserType.User)).ToList();
				foreach (var candidate in users)
				{
					var roles = operationService.GetUserRoles(candidate);
					var role = roles.FirstOrDefault(q => q.Name.Equals("Курьер"));
					if (role != null) { return candidate; }
				}
				return null;
			}, TimeSpan.FromHours(2));

			// Throws when no such user exists, so callers get an exception rather than null.
			return user ?? throw new ArgumentNullException("User", "Не удалось найти пользоателя с ролью [Курьер]");
		}

		/// <summary>
		/// Получение причины отмены доставки.
		/// Возвращает либо последнюю из виденных (заполненных) пользователем, либо созданную по умолчанию.
		/// </summary>
		/// <param name="operationService">Сервис Api Iiko</param>
		/// <param name="cache">Кеш данных</param>
		/// <returns>Возвращает последнюю из виденных, либо созданную по умолчанию.</returns>
		public static IDeliveryCancelCause GetCancelCause(this IOperationService operationService, IAppCache cache)
		{
			// Cached under "CancelCause" for two hours. A single cause is returned whatever its
			// name. Otherwise "Другое" is tried first, then "Удаление данных в ресторане", both as
			// case-insensitive substrings. The result may be null.
			return cache.GetOrAdd("CancelCause", () =>
			{
				var causes = operationService.GetDeliveryCancelCauses().ToList();
				if (causes.Count == 1) { return causes.FirstOrDefault(); }

				// Чаще всего стандартная причина [Удаление данных в ресторане]
				var result = causes.FirstOrDefault(q => q.Name.ToLower().Contains("Другое".ToLower()));
				if (result == null) { result = causes.FirstOrDefault(q => q.Name.ToLower().Contains("Удаление данных в ресторане".ToLower())); }
				return result;
			}, TimeSpan.FromHours(2));
		}
	}
}
