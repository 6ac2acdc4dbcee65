/*
 * Static helpers that read caller values from request headers: uid and factoryId as integers, and
 * dbName and name as strings. The name header is the one AuthMiddleware adds from the decoded
 * token. A missing header yields 0 or an empty string.
 */
using WebMes_L8.Application.Common.Consts;
using WebMes_L8.Domain.Dto;
using System;
using Microsoft.AspNetCore.Http;

namespace WebMes_L8.Utils
{
    public class ParamHelper
    {
      

        public static int GetUserId(HttpContext context)
        {
            if (context.Request.Headers.TryGetValue("uid", out var token))
            {
                // Convert.ToInt32 throws a FormatException for a non-numeric value. A header sent
                // twice becomes "1,2" through ToString and fails the same way.
                return Convert.ToInt32(token.ToString());
            }
            return 0;
        }

        public static int GetFactoryId(HttpContext context)
        {
            if (context.Request.Headers.TryGetValue("factoryId", out var token))
            {
                return Convert.ToInt32(token.ToString());
            }
            return 0;
        }

        public static string GetDbName(HttpContext context)
        {
            if (context.Request.Headers.TryGetValue("dbName", out var token))
            {
                return token.ToString();
            }
            return "";
        }

        public static string GetUserName(HttpContext context)
        {
            if (context.Request.Headers.TryGetValue("name", out var token))
            {
                return token.ToString();
            }
            return "";
        }
    }
}
