// Stands in for the company's API server (issue 11): the host and the endpoints under /gestion/api that the app calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace RalraVan.Gestion.Backend
{
    public static class BackendHost
    {
        const string Base = "/gestion/api";

        public static async Task<WebApplication> StartAsync(string urls, string dataPath)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(urls);
            builder.Services.ConfigureHttpJsonOptions(o =>
            {
                o.SerializerOptions.PropertyNamingPolicy = null;
                o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
            });
            builder.Services.Configure<RouteHandlerOptions>(o => o.ThrowOnBadRequest = true);
            var json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { PropertyNamingPolicy = null, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            var store = Store.Load(dataPath, json);
            builder.Services.AddSingleton(store);
            var app = builder.Build();

            // A body or parameter that cannot be read answers 400 in the shape ApiExceptionManager reads.
            app.Use(async (context, next) =>
            {
                try
                {
                    await next();
                }
                catch (BadHttpRequestException ex) when (!context.Response.HasStarted)
                {
                    await Bad(ex.Message).ExecuteAsync(context);
                }
            });
            // After login every call carries the Token header issued by /login/authenticate (the voucher PDFs are fetched without it).
            app.Use(async (context, next) =>
            {
                var path = context.Request.Path;
                if (path.StartsWithSegments(Base) && !path.StartsWithSegments(Base + "/version") && !path.StartsWithSegments(Base + "/login")
                    && !path.StartsWithSegments(Base + "/archivos"))
                {
                    User user;
                    lock (store)
                    {
                        store.Sessions.TryGetValue(context.Request.Headers["Token"].ToString(), out user);
                    }
                    if (user == null)
                    {
                        await Unauthorized("Sesión inválida o vencida: ingrese nuevamente.", 2).ExecuteAsync(context);
                        return;
                    }
                    context.Items["user"] = user;
                }
                await next();
            });

            // Every handler reads and changes the store under its lock.
            Map(app.MapGroup(Base), store, json);
            await app.StartAsync();
            return app;
        }

        static IResult Bad(string message) => Results.Json(new { ErrorMessages = new[] { message }, ErrorCodes = new string[0] }, statusCode: 400);

        static IResult Unauthorized(string message, int code) =>
            Results.Json(new { ErrorMessage = message, ErrorCode = code, ErrorCodes = new string[0] }, statusCode: 401);

        static User Me(HttpContext context) => (User)context.Items["user"];

        // The zipped catalogue: a JSON string literal holding base64 of the gzipped JSON list.
        static IResult Zipped(object list, JsonSerializerOptions json)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
                {
                    JsonSerializer.Serialize(gzip, list, json);
                }
                return Results.Content("\"" + Convert.ToBase64String(output.ToArray()) + "\"", "application/json");
            }
        }

        static void Map(RouteGroupBuilder api, Store s, JsonSerializerOptions json)
        {
            api.MapGet("/version", () => s.Version);

            api.MapGet("/login/empresashabilitadas", () =>
            {
                lock (s) return Results.Json(s.Companies.Where(c => c.Enabled).Select(c => new { c.CompanyCode, c.CompanyName }).ToList());
            });

            api.MapPost("/login/authenticate", (AuthenticationRequest r) =>
            {
                lock (s)
                {
                    if (string.IsNullOrEmpty(r.CompanyCode) || string.IsNullOrEmpty(r.Username) || string.IsNullOrEmpty(r.Password))
                    {
                        return Bad("Debe indicar empresa, usuario y contraseña.");
                    }
                    var user = s.Users.FirstOrDefault(u => u.CompanyCode.ToString() == r.CompanyCode && s.Companies.Any(c => c.CompanyCode == u.CompanyCode && c.Enabled)
                        && string.Equals(u.Username, r.Username, StringComparison.OrdinalIgnoreCase) && u.Password == r.Password);
                    if (user == null)
                    {
                        return Unauthorized("Usuario o contraseña incorrectos.", 1);
                    }
                    var token = Guid.NewGuid().ToString("N");
                    s.Sessions[token] = user;
                    return Results.Json(new { Token = token, Data = new { user.ClientCode, user.ClientName } });
                }
            });

            Func<User, List<Product>> products = user => s.Products.Where(p => p.CompanyId == user.CompanyCode).OrderBy(p => p.Id).ToList();
            api.MapGet("/producto", (HttpContext c) => { lock (s) return Results.Json(products(Me(c))); });
            api.MapGet("/productobinary", (HttpContext c) => { lock (s) return Zipped(products(Me(c)), json); });
            api.MapGet("/rubro", () => { lock (s) return Results.Json(s.WorkItems.ToList()); });
            api.MapGet("/rubrobinary", () => { lock (s) return Zipped(s.WorkItems.ToList(), json); });

            api.MapGet("/cuentacorriente", (HttpContext c) =>
            {
                lock (s) return Results.Json(s.Client(Me(c)).CurrentAccounts.OrderBy(a => a.Date).ThenBy(a => a.Id).ToList());
            });

            // A voucher the client does not hold (or a row that is no voucher) answers null: the app's "file not available".
            api.MapGet("/archivodescarga/{branchOfficeId}/{voucherTypeId}/{letter}/{transmitterCenter:int}/{voucherNumber:long}",
                (HttpContext c, string branchOfficeId, string voucherTypeId, string letter, int transmitterCenter, long voucherNumber) =>
            {
                lock (s)
                {
                    var user = Me(c);
                    var voucher = s.Client(user).CurrentAccounts.FirstOrDefault(a => a.TransmitterCenter >= 0 && a.BranchOfficeId.ToString() == branchOfficeId
                        && a.VoucherTypeId == voucherTypeId && a.Letter == letter && a.TransmitterCenter == transmitterCenter && a.VoucherNumber == voucherNumber);
                    if (voucher == null)
                    {
                        return Results.Content("null", "application/json");
                    }
                    var file = new StoredFile { FileName = $"{voucher.VoucherTypeId}_{voucher.Letter}_{voucher.TransmitterCenter:0000}-{voucher.VoucherNumber:00000000}.pdf", ContentType = "application/pdf" };
                    file.Content = VoucherPdf.Draw(voucher, user);
                    var key = Guid.NewGuid().ToString("N");
                    s.Pdfs[key] = file;
                    var url = $"{c.Request.Scheme}://{c.Request.Host}{Base}/archivos/{key}/{file.FileName}";
                    return Results.Json(new VoucherPdfResponse { URLDownLoad = url, FileName = file.FileName });
                }
            });
            // A row with no letter (the opening balance) leaves an empty segment the route above cannot match: no file either.
            api.MapGet("/archivodescarga/{branchOfficeId}/{voucherTypeId}/{**rest}", () => Results.Content("null", "application/json"));
            api.MapGet("/archivos/{key}/{fileName}", (string key, string fileName) =>
            {
                lock (s) return s.Pdfs.TryGetValue(key, out var file) && file.FileName == fileName ? Results.File(file.Content, file.ContentType, file.FileName) : Results.NotFound();
            });

            api.MapPost("/pedido", (HttpContext c, List<Order> orders) =>
            {
                lock (s)
                {
                    var user = Me(c);
                    if (orders == null || orders.Count == 0)
                    {
                        return Bad("No se recibió ningún pedido.");
                    }
                    if (orders.Any(o => o.CustomerCode.ToString() != user.ClientCode))
                    {
                        return Bad("El pedido no corresponde al cliente de la sesión.");
                    }
                    if (orders.Any(o => o.OrderProducts == null || o.OrderProducts.Count == 0))
                    {
                        return Bad("El pedido no tiene productos.");
                    }
                    var stored = s.Client(user).Orders;
                    stored.RemoveAll(o => orders.Any(n => n.OrdersUniqueId == o.OrdersUniqueId));
                    stored.AddRange(orders);
                    return Results.Ok();
                }
            });

            api.MapGet("/security/accountUsers", (HttpContext c) => { lock (s) return Results.Json(s.Client(Me(c)).AccountUsers.ToList()); });

            api.MapGet("/novedades", (HttpContext c, int? DiasFinalizados) =>
            {
                lock (s)
                {
                    var since = DateTime.Now.AddDays(-(DiasFinalizados ?? 180));
                    return Results.Json(s.Client(Me(c)).Novelties.Where(n => n.FechaFinalizacion == null || n.FechaFinalizacion >= since).OrderByDescending(n => n.FechaNovedad).ToList());
                }
            });
            api.MapGet("/categoriasnovedades", () => { lock (s) return Results.Json(s.NoveltyCategories.ToList()); });
            api.MapGet("/estadosnovedades", () => { lock (s) return Results.Json(s.NoveltyStates.ToList()); });

            api.MapPost("/Ticket", (HttpContext c, SupportModelRequest r) =>
            {
                lock (s)
                {
                    var category = s.NoveltyCategories.FirstOrDefault(x => x.NoveltyCategoryId == r.NoveltyCategoryId);
                    var state = s.NoveltyStates.Where(x => x.IdTipoNovedad == "TICKETS").OrderBy(x => x.NoveltyStateId).FirstOrDefault();
                    if (category == null || string.IsNullOrWhiteSpace(r.Description) || string.IsNullOrWhiteSpace(r.Remark))
                    {
                        return Bad("Debe indicar la categoría, la descripción y el detalle del ticket.");
                    }
                    var letter = string.IsNullOrEmpty(r.Letter) ? "M" : r.Letter;
                    var all = s.Clients.Values.SelectMany(x => x.Novelties).ToList();
                    var novelty = new SupportNovelty
                    {
                        Id = all.Select(n => n.Id).DefaultIfEmpty().Max() + 1,
                        IdTipoNovedad = "TICKETS",
                        Letra = letter,
                        IdNovedad = (all.Where(n => n.Letra == letter).Select(n => long.TryParse(n.IdNovedad, out var v) ? v : 0).DefaultIfEmpty().Max() + 1).ToString(),
                        FechaNovedad = DateTime.Now,
                        Descripcion = r.Description,
                        IdCategoriaNovedad = category.NoveltyCategoryId,
                        NombreCategoriaNovedad = category.NoveltyCategoryName,
                        IdEstadoNovedad = state?.NoveltyStateId ?? 0,
                        NombreEstadoNovedad = state?.NoveltyStateName ?? "",
                        Comentarios = r.Remark,
                        Interlocutor = r.Interlocutor ?? "",
                    };
                    s.Client(Me(c)).Novelties.Add(novelty);
                    r.Letter = novelty.Letra;
                    r.NoveltyId = novelty.IdNovedad;
                    return Results.Json(r);
                }
            });

            api.MapPost("/filestreaming/upload", async (HttpContext c, bool? overWrite, string letra, string idNovedad) =>
            {
                var form = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : null;
                var part = form?.Files["file"];
                if (part == null)
                {
                    return Bad("No se recibió ningún archivo.");
                }
                var file = new StoredFile { FileName = Path.GetFileName(part.FileName), ContentType = part.ContentType };
                using (var stream = new MemoryStream())
                {
                    await part.CopyToAsync(stream);
                    file.Content = stream.ToArray();
                }
                lock (s)
                {
                    var client = s.Client(Me(c));
                    if (!client.Novelties.Any(n => n.Letra == letra && n.IdNovedad == idNovedad))
                    {
                        return Bad($"La novedad {letra} {idNovedad} no existe.");
                    }
                    var key = letra + "/" + idNovedad;
                    if (!client.Files.TryGetValue(key, out var files))
                    {
                        client.Files[key] = files = new List<StoredFile>();
                    }
                    if (files.Any(f => f.FileName == file.FileName) && overWrite != true)
                    {
                        return Bad($"El archivo {file.FileName} ya existe.");
                    }
                    files.RemoveAll(f => f.FileName == file.FileName);
                    files.Add(file);
                    return Results.Json(files.ToList());
                }
            });

            MapTurnos(api, s);
        }

        static void MapTurnos(RouteGroupBuilder api, Store s)
        {
            Func<TipoCalendarioEnum, Calendario> calendar = type => s.Calendarios.FirstOrDefault(x => x.TipoCalendario == type && x.Habilitado);
            Func<TipoCalendarioEnum, DateTime, IResult> info = (type, date) =>
            {
                var cal = calendar(type);
                return cal == null ? Bad($"El calendario {type} no está habilitado.")
                    : Results.Json(new { HorariosDisponibles = s.FreeHours(cal, date), cal.TipoServicios, cal.TiempoMaximo, cal.Lapso });
            };
            // Checks a new appointment (or hold) against the calendar and what is already taken; null when it can be made.
            Func<Calendario, ClientData, TurnoRequest, DateTime, string> check = (cal, client, r, end) =>
                cal == null ? "El calendario no está habilitado."
                : r.EmbarcacionId != null && !client.Embarcaciones.Any(e => e.EmbarcacionId == r.EmbarcacionId) ? "La embarcación no es del cliente."
                : end <= r.FechaHoraDesde || end - r.FechaHoraDesde > (cal.TipoCalendario == TipoCalendarioEnum.BOTADO ? cal.Lapso : cal.TiempoMaximo) ? "El horario de fin no es válido."
                : !s.FreeHours(cal, r.FechaHoraDesde).Contains(r.FechaHoraDesde) || s.Overlaps(cal, r.FechaHoraDesde, end) ? "El horario seleccionado no está disponible."
                : null;

            api.MapGet("/Embarcaciones/ObtenerEmbarcaciones", (HttpContext c) => { lock (s) return Results.Json(s.Client(Me(c)).Embarcaciones.ToList()); });
            api.MapGet("/Common/ObtenerDestinos", () => { lock (s) return Results.Json(s.Destinos.ToList()); });
            api.MapGet("/Common/ObtenerCalendariosHabilitados", () =>
            {
                lock (s) return Results.Json(s.Calendarios.Where(x => x.Habilitado).Select(x => new { x.TipoCalendario }).ToList());
            });
            api.MapGet("/Reservas/ObtenerInfoCalendario/{embarcacionId}/{fecha}/{tipoCalendario}", (HttpContext c, string embarcacionId, DateTime fecha, TipoCalendarioEnum tipoCalendario) =>
            {
                lock (s) return s.Client(Me(c)).Embarcaciones.Any(e => e.EmbarcacionId == embarcacionId) ? info(tipoCalendario, fecha) : Bad("La embarcación no es del cliente.");
            });
            api.MapGet("/Reservas/ObtenerInfoCalendario/{fecha}/{tipoCalendario}", (DateTime fecha, TipoCalendarioEnum tipoCalendario) =>
            {
                lock (s) return info(tipoCalendario, fecha);
            });

            api.MapPost("/Reservas/CrearReservaTemporal", (HttpContext c, TurnoRequest r) =>
            {
                lock (s)
                {
                    var client = s.Client(Me(c));
                    var cal = calendar(r.TipoCalendario);
                    var error = r.EmbarcacionId == null ? "Seleccione una embarcación." : check(cal, client, r, r.FechaHoraDesde + (cal?.Lapso ?? TimeSpan.Zero));
                    if (error != null)
                    {
                        return Bad(error);
                    }
                    var now = DateTime.Now;
                    var hold = new Turno
                    {
                        TurnoId = Guid.NewGuid().ToString(),
                        TipoTurno = TipoTurnoEnum.ReservaTemporal,
                        TipoCalendario = r.TipoCalendario,
                        FechaHoraDesde = r.FechaHoraDesde,
                        FechaHoraInicioReserva = now,
                        FechaHoraExpiracion = now + s.DuracionReservaTemporal,
                        Embarcacion = client.Embarcaciones.First(e => e.EmbarcacionId == r.EmbarcacionId),
                        TipoServicio = cal.TipoServicios.FirstOrDefault(t => t.TipoServicioId == r.TipoServicioId),
                    };
                    client.Turnos.Add(hold);
                    return Results.Json(hold);
                }
            });
            api.MapDelete("/Reservas/CancelarReservaTemporal/{turnoId}", (HttpContext c, string turnoId) =>
            {
                lock (s)
                {
                    s.AllTurnos();
                    return Results.Json(s.Client(Me(c)).Turnos.RemoveAll(t => t.TurnoId == turnoId && t.TipoTurno == TipoTurnoEnum.ReservaTemporal) > 0);
                }
            });
            api.MapPost("/Reservas/ConfirmarTurno", (HttpContext c, TurnoRequest r) =>
            {
                lock (s)
                {
                    s.AllTurnos();
                    var hold = s.Client(Me(c)).Turnos.FirstOrDefault(t => t.TurnoId == r.TurnoId && t.TipoTurno == TipoTurnoEnum.ReservaTemporal);
                    var destino = s.Destinos.FirstOrDefault(d => d.DestinoId == r.DestinoId);
                    var error = hold == null ? "La reserva temporal no existe o ya expiró."
                        : destino == null ? "Destino no válido."
                        : destino.RequiereDetalle && string.IsNullOrWhiteSpace(r.DestinoOtro) ? "Debe detallar el destino."
                        : r.NumeroPasajeros == null || r.NumeroPasajeros < 1 ? "Número de pasajeros no válido."
                        : r.FechaHoraHasta == null || r.FechaHoraHasta <= hold.FechaHoraDesde ? "La fecha de regreso no es válida."
                        : string.IsNullOrWhiteSpace(r.Timonel) ? "Debe indicar el timonel."
                        : null;
                    if (error != null)
                    {
                        return Bad(error);
                    }
                    hold.TipoTurno = TipoTurnoEnum.Turno;
                    hold.FechaHoraExpiracion = null;
                    hold.FechaHoraHasta = r.FechaHoraHasta;
                    hold.Destino = destino;
                    hold.DestinoOtro = destino.RequiereDetalle ? r.DestinoOtro : null;
                    hold.NumeroPasajeros = r.NumeroPasajeros;
                    hold.Timonel = r.Timonel;
                    s.AllTurnos();
                    return Results.Json(hold);
                }
            });
            api.MapGet("/Reservas/ObtenerMisTurnos", (HttpContext c) =>
            {
                lock (s)
                {
                    s.AllTurnos();
                    return Results.Json(s.Client(Me(c)).Turnos.Where(t => t.TipoTurno == TipoTurnoEnum.Turno).OrderBy(t => t.FechaHoraDesde).ToList());
                }
            });
            api.MapDelete("/Reservas/CancelarTurno/{turnoId}", (HttpContext c, string turnoId) =>
            {
                lock (s)
                {
                    s.AllTurnos();
                    var turnos = s.Client(Me(c)).Turnos;
                    var turno = turnos.FirstOrDefault(t => t.TurnoId == turnoId && t.TipoTurno == TipoTurnoEnum.Turno);
                    if (turno != null && !turno.EsCancelable)
                    {
                        return Bad("El turno no puede ser cancelado en este momento.");
                    }
                    return Results.Json(turno != null && turnos.Remove(turno));
                }
            });
            Func<HttpContext, TurnoRequest, IResult> create = (c, r) =>
            {
                var client = s.Client(Me(c));
                var cal = calendar(r.TipoCalendario);
                var service = cal?.TipoServicios.FirstOrDefault(t => t.TipoServicioId == r.TipoServicioId);
                var error = r.FechaHoraHasta == null ? "El horario de fin no es válido."
                    : r.TipoCalendario == TipoCalendarioEnum.MANTENIMIENTO && (r.EmbarcacionId == null || service == null) ? "Seleccione embarcación y tipo de servicio."
                    : check(cal, client, r, r.FechaHoraHasta.Value);
                if (error != null)
                {
                    return Bad(error);
                }
                var turno = new Turno
                {
                    TurnoId = Guid.NewGuid().ToString(),
                    TipoTurno = TipoTurnoEnum.Turno,
                    TipoCalendario = r.TipoCalendario,
                    FechaHoraDesde = r.FechaHoraDesde,
                    FechaHoraHasta = r.FechaHoraHasta,
                    Embarcacion = client.Embarcaciones.FirstOrDefault(e => e.EmbarcacionId == r.EmbarcacionId),
                    TipoServicio = service,
                };
                client.Turnos.Add(turno);
                s.AllTurnos();
                return Results.Json(turno);
            };
            api.MapPost("/Reservas/CrearTurnoMantenimiento", (HttpContext c, TurnoRequest r) =>
            {
                lock (s)
                {
                    r.TipoCalendario = TipoCalendarioEnum.MANTENIMIENTO;
                    return create(c, r);
                }
            });
            api.MapPost("/Reservas/CrearTurnoGenerico", (HttpContext c, TurnoRequest r) =>
            {
                lock (s)
                {
                    if (r.TipoCalendario == TipoCalendarioEnum.MANTENIMIENTO || r.TipoCalendario == TipoCalendarioEnum.BOTADO)
                    {
                        return Bad("El calendario no admite turnos genéricos.");
                    }
                    r.EmbarcacionId = null;
                    return create(c, r);
                }
            });
        }
    }
}
